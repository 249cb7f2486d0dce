/*
 * Drives the DialogPlugin input box through the script host and checks EltaRen's string lookups.
 * Each ShowInputBox call runs on its own STA thread. On that thread a WinForms timer polls every
 * 300 ms for the open form named InputBoxDialog, records what it shows as one pipe-joined string,
 * and then answers it. It answers either by clicking a button in code or by typing real keys
 * through xdotool. The test then compares the returned text and the recorded string.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using static Plugins.Tests.HostCall;

namespace Plugins.Tests
{
    public class DialogTests
    {
        // Calls ShowInputBox through the host on an STA thread; once the dialog is open, notes what it
        // shows (title, prompt, text, buttons, numbers-only hint) and lets answer close it.
        private static string ShowInputBox(string title, string text, string strDefault, bool numbersOnly, Action<Form> answer, out string shown)
        {
            // Both are written on the dialog thread and read here only after Join, so the out
            // value is complete once the thread has ended.
            string result = null, seen = null;
            Thread thread = new Thread(() =>
            {
                // A WinForms timer ticks on the thread that started it, and only while that thread
                // pumps messages, so it is started before Call blocks on the dialog.
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 300 };
                timer.Tick += (sender, e) =>
                {
                    Form form = Application.OpenForms["InputBoxDialog"];
                    if (form == null)
                    {
                        return;
                    }
                    // Stopping first means each dialog is recorded and answered once, even if
                    // answer takes longer than a tick.
                    timer.Stop();
                    Control hint = form.Controls["lblNumbersOnly"];
                    // The hint counts only while Visible, so a hidden hint leaves an empty last
                    // field, as in "Title|Prompt|draft|OK|Cancel|".
                    seen = string.Join("|", form.Text, form.Controls["lblText"].Text, form.Controls["txtData"].Text,
                        form.Controls["btnConfirm"].Text, form.Controls["btnCancel"].Text, hint.Visible ? hint.Text : "");
                    answer(form);
                };
                timer.Start();
                result = Call("DialogPlugin.InputBoxDialog", "ShowInputBox", text, title, strDefault, numbersOnly);
            });
            // A new Thread is MTA unless its apartment is set before Start, and WinForms dialogs
            // expect STA.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            shown = seen;
            return result;
        }

        private static void Click(Form form, string button)
        {
            ((Button)form.Controls[button]).PerformClick();
        }

        // Real keys on the X display, as a person types them.
        private static void Type(string xdotool)
        {
            using (Process process = Process.Start("xdotool", xdotool))
            {
                process.WaitForExit();
            }
        }

        [Fact]
        public void ShowInputBoxGivesTheTypedTextOnConfirmAndNullOnCancel()
        {
            string shown;
            // Typed keys and Return must give the typed text, and the Confirm button must give the
            // default left in the box.
            Assert.Equal("typed", ShowInputBox("T", "P", "", false, form => { Type("type typed"); Type("key Return"); }, out shown));
            Assert.Equal("draft", ShowInputBox("Title", "Prompt", "draft", false, form => Click(form, "btnConfirm"), out shown));
            Assert.Equal("Title|Prompt|draft|OK|Cancel|", shown);
            // Escape and Cancel both yield a null result, which Host turns into the JSON text
            // "null".
            Assert.Equal("null", ShowInputBox("T", "P", "draft", false, form => Type("key Escape"), out shown));
            Assert.Equal("null", ShowInputBox("T", "P", "draft", false, form => Click(form, "btnCancel"), out shown));
        }

        [Fact]
        public void ShowInputBoxWithNumbersOnlyDropsLettersAndASecondPoint()
        {
            string shown;
            // Of "1a2.3.4" the letter and the second point are expected to be dropped, leaving
            // "12.34".
            Assert.Equal("12.34", ShowInputBox("T", "P", "", true, form => { Type("type 1a2.3.4"); Type("key Return"); }, out shown));
            Assert.Equal("T|P||OK|Cancel|Numbers only.", shown);
        }

        [Fact]
        public void GetStringGivesTheHostStringElseTheDefault()
        {
            Assert.Equal("Cancel", Call("EltaRen.Plugin", "GetString", "Dialog/Button/Cancel"));
            // An unknown path gives "" from GetString, but TryGetString gives back the default it
            // was passed.
            Assert.Equal("", Call("EltaRen.Plugin", "GetString", "No/Such/Path"));
            Assert.Equal("Numbers only.", Call("EltaRen.StringResWapper", "TryGetString", "Dialog/Message/NumbersOnly", "default"));
            Assert.Equal("default", Call("EltaRen.StringResWapper", "TryGetString", "No/Such/Path", "default"));
        }
    }
}
