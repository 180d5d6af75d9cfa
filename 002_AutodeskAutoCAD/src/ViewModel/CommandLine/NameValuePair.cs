/*
 * Pairs a string name with an untyped value; both stay settable after construction.
 */
namespace Autodesk.AutoCAD.ViewModel.CommandLine
{
    public class NameValuePair
    {
        public string Name { set; get; }
        public object Value { set; get; }

        public NameValuePair(string name, object value)
        {
            this.Name = name;
            this.Value = value;
        }

    }
}
