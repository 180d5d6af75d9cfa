/*
 * Immutable pair of start and end positions, stored exactly as given with no ordering or range
 * checks; ToString writes them as "start, end".
 */
namespace Autodesk.AutoCAD.ViewModel.CommandLine
{
    public struct TextSelectionRange
    {
        private int mStart;
        private int mEnd;

        public TextSelectionRange(int start, int end)
        {
            mStart = start;
            mEnd = end;
        }

        public int Start
        {
            get { return mStart; }
        }

        public int End
        {
            get { return mEnd; }
        }

        public override string ToString()
        {
            return Start + ", " + End;
        }
    }
}
