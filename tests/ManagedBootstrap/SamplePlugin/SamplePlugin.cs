// A plug-in of managed CUI entries: one action and one dockable panel.
using System;
using MaxCustomControls;

namespace SamplePlugin
{
    // An action that counts its runs: it can run twice, shows checked after an odd number of runs and
    // hides after a third run.
    public class CountAction : ICuiActionExecuteNotifier
    {
        public int Runs;

        public void Execute(object parameter)
        {
            Runs++;
            Console.WriteLine("CountAction.Execute: run " + Runs);
        }

        public bool CanExecute(object parameter)
        {
            return Runs < 2;
        }

        public bool IsChecked
        {
            get { return Runs % 2 == 1; }
        }

        public bool IsVisible
        {
            get { return Runs < 3; }
        }
    }

    // A dockable panel handed out through its singleton method; its element is a WPF text block.
    public class NotesPanel : ICuiDockableContent
    {
        static NotesPanel sInstance;

        public static NotesPanel Instance()
        {
            if (sInstance == null)
                sInstance = new NotesPanel();
            return sInstance;
        }

        NotesPanel()
        {
        }

        public Type ContentType
        {
            get { return Type.GetType("System.Windows.Controls.TextBlock, PresentationFramework, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35"); }
        }

        public string WindowTitle
        {
            get { return "Notes"; }
        }

        public bool IsChecked
        {
            get { return false; }
        }

        public bool IsVisible
        {
            get { return true; }
        }
    }
}
