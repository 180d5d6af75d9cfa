/*
 * Tests the in-place editor's contract with its updater. StopEdit(true) asks IpeIsValidText first;
 * on acceptance it hands the text to IpeUpdateText and hides the editor. On refusal it returns
 * false, stays visible and never calls the update. Each test opens the editor through Edit on a
 * fixed rectangle, starting from the text "Layer1".
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.AutoCAD.Internal.Forms;
using Xunit;

namespace Tests.InternalForms
{
    public class InPlaceEditControlTests : IDisposable
    {
        readonly Form form = new Form();

        public void Dispose() => form.Dispose();

        /// <summary>
        /// Accept sets the answer to validation; Updated stays null unless IpeUpdateText ran, which
        /// lets a test tell whether the update happened.
        /// </summary>
        class Updater : IInPlaceEditUpdater
        {
            public bool Accept = true;
            public string Updated;
            public bool IpeIsValidText(InPlaceEditControl edit, string text) => Accept;
            public void IpeUpdateText(InPlaceEditControl edit, string text) => Updated = text;
        }

        InPlaceEditControl Edit(Updater updater)
        {
            var edit = new InPlaceEditControl(updater);
            form.Controls.Add(edit);
            form.Show();
            edit.BeginEdit(new Rectangle(0, 0, 80, 16), "Layer1");
            return edit;
        }

        [Fact]
        public void StopEditHandsTheNewTextToTheUpdater()
        {
            var updater = new Updater();
            var edit = Edit(updater);
            edit.Text = "Walls";
            Assert.True(edit.StopEdit(true));
            Assert.Equal("Walls", updater.Updated);
            Assert.False(edit.Visible);
        }

        [Fact]
        public void RefusedTextKeepsTheEditOpen()
        {
            var updater = new Updater { Accept = false };
            var edit = Edit(updater);
            edit.Text = "bad<name";
            Assert.False(edit.StopEdit(true));
            Assert.Null(updater.Updated);
            Assert.True(edit.Visible);
        }
    }
}
