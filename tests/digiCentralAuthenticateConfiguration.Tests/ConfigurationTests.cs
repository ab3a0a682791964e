/*
 * Drives the configuration program end to end: its startup hooks, the setup form (Configure), the
 * main window (Wizard) and the service dialog. Each test calls Setup to reset settings and service
 * registration, and builds its forms on the shared UI thread through Ui. It reaches private
 * controls and handlers with F and Call. A Dialogs instance created before the action that opens a
 * modal box answers that box. Assertions compare recorded dialog texts with resource strings from
 * R, and reload ApplicationSettings from disk to check what was written.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Windows.Forms;
using digiCentral;
using digiCentralAuthenticate.Properties;
using Microsoft.VisualBasic.ApplicationServices;
using Xunit;
using static digiCentralAuthenticateConfiguration.Tests.Harness;

namespace digiCentralAuthenticateConfiguration.Tests
{
    public class ConfigurationTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test and disposes it afterwards, even after a
        /// failure, so a service started by one test is stopped before the next.
        /// </summary>
        public void Dispose() => StopService();

        /// <summary>
        /// MyApplication is not public, so it is created by name with nonPublic: true; each test
        /// gets its own instance.
        /// </summary>
        private static object NewApplication() =>
            Activator.CreateInstance(typeof(Wizard).Assembly.GetType("digiCentralAuthenticateConfiguration.MyApplication"), true);

        [Fact]
        public void StartOpensTheSetupWithoutSettingsElseTheMainWindow() => Ui(() =>
        {
            object application = NewApplication();
            // MainForm is a non-public property of WindowsFormsApplicationBase and is read by
            // reflection; the Func re-reads it after each OnCreateMainForm call.
            Func<object> mainForm = () => typeof(WindowsFormsApplicationBase).GetProperty("MainForm", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(application);
            // With no settings file saved, the startup is expected to choose the Configure setup
            // form.
            Setup(registered: false);
            Call(application, "OnCreateMainForm");
            Assert.IsType<Configure>(mainForm());
            // Even an empty delegate makes Setup call SaveSettings, so a settings file now exists
            // and the Wizard is expected instead.
            Setup(registered: false, saved: s => { });
            Call(application, "OnCreateMainForm");
            Assert.IsType<Wizard>(mainForm());
        });

        [Fact]
        public void StartWarnsAndStopsWhenTheServiceIsNotRegistered() => Ui(() =>
        {
            object application = NewApplication();
            // Both cases use the same application instance; Setup resets the registration before
            // each pass.
            foreach (bool registered in new[] { false, true })
            {
                Setup(registered);
                // A new Dialogs ends the previous one's timer; with no answers given, every
                // message box is answered OK.
                var dialogs = new Dialogs();
                var e = new StartupEventArgs(new ReadOnlyCollection<string>(new string[0]));
                Call(application, "MyApplication_Startup", application, e);
                // For example, registered false gives Cancel true and one ServiceNotFound text;
                // registered true gives no dialog and lets startup go on.
                Assert.Equal(!registered, e.Cancel);
                Assert.Equal(registered ? new string[0] : new[] { R("ServiceNotFound") }, dialogs.Texts);
            }
        });

        [Fact]
        public void UnhandledErrorOffersAbortOrIgnore() => Ui(() =>
        {
            object application = NewApplication();
            // Ignore is tried first, then Abort; the given answer is set as the message box's
            // result.
            foreach (DialogResult answer in new[] { DialogResult.Ignore, DialogResult.Abort })
            {
                var dialogs = new Dialogs(answer);
                var e = new Microsoft.VisualBasic.ApplicationServices.UnhandledExceptionEventArgs(true, new InvalidOperationException("broken"));
                Call(application, "MyApplication_UnhandledException", application, e);
                // Only Abort is expected to end the application.
                Assert.Equal(answer == DialogResult.Abort, e.ExitApplication);
                // The exception's message is the single text shown.
                Assert.Equal("broken", dialogs.Texts.Single());
            }
        });

        [Fact]
        public void FinishSavesTheSetupStartsTheServiceAndOpensTheMainWindow() => Ui(() =>
        {
            // The service is registered because Finish is expected to start it.
            Setup(registered: true);
            Configure c = Show(new Configure());
            // One button serves as Cancel and, on the last page, as Finish, as checked below.
            Button next = F<Button>(c, "buttonNext"), finish = F<Button>(c, "buttonCancel");
            F<TextBox>(c, "textBoxHostName").Text = "127.0.0.1";
            F<NumericUpDown>(c, "numericPortNumber").Value = 4617;
            // OnClick toggles the box through its click path, and the proxy fields must be enabled
            // afterwards.
            Call(F<CheckBox>(c, "checkBoxUseProxy"), "OnClick", EventArgs.Empty);
            F<RadioButton>(c, "radioButtonSOCKS5").Checked = true;
            Assert.True(F<TextBox>(c, "textBoxProxyServer").Enabled && F<TextBox>(c, "textBoxProxyPassword").Enabled);
            F<TextBox>(c, "textBoxProxyServer").Text = "127.0.0.1";
            F<TextBox>(c, "textBoxProxyPassword").Text = "secret";
            // Each Next moves one page on; three clicks go from the server page through
            // identification and readers to the summary.
            next.PerformClick();
            F<TextBox>(c, "textBoxID").Text = "ACC1";
            F<TextBox>(c, "textBoxKey").Text = "KEY1";
            next.PerformClick();
            // The reader chosen by default is kept to compare with the saved card.
            string reader = (string)F<ComboBox>(c, "comboBoxCardReader").SelectedItem;
            next.PerformClick();
            Assert.Equal(R("ButtonFinish"), finish.Text);
            Assert.Contains("127.0.0.1:4617", F<TextBox>(c, "textBoxSummary").Text);
            string state = null;
            // Finish is expected to open the Wizard modally; the handler reads the service state
            // from its first row, then closes it so Finish can return.
            var dialogs = new Dialogs().Then(w =>
            {
                state = F<ListView>(w, "listViewServices").Items[0].SubItems[1].Text;
                w.Close();
            });
            // Refreshing readers before Finish lets the handler check after Finish cover a setup
            // that has dealt with readers.
            Call(c, "buttonRefreshReaders_Click", null, EventArgs.Empty);
            finish.PerformClick();
            // Finish should complete without any message box.
            Assert.Empty(dialogs.Texts);
            Assert.Equal("Running", state);
            // The closed setup no longer hears of readers.
            var connected = (Delegate)typeof(Valnenix.digiDevice.CardReaders).GetField("CardReaderConnected", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Valnenix.digiDevice.DeviceManager.CardReaders);
            // A null event field means no subscribers, so an empty array stands in for the
            // invocation list.
            Assert.DoesNotContain(connected?.GetInvocationList() ?? new Delegate[0], d => d.Target == c);
            // The proxy password must not appear as plain text in the file, yet reloading must
            // return it.
            Assert.DoesNotContain("secret", File.ReadAllText(SettingsFile));
            ApplicationSettings.LoadSettings();
            ApplicationSettings s = ApplicationSettings.Default;
            // UseProxy holds a ProxyOptions value, here SOCKS5 from the radio button.
            Assert.Equal(("127.0.0.1", 4617, ProxyOptions.SOCKS5, "secret"), (s.HostName, s.PortNumber, s.UseProxy, s.ProxyPassword));
            var card = (CompanyCardSetting)Assert.Single(s.CompanyCardSettings);
            Assert.Equal(("ACC1", "KEY1", reader), (card.AccountID, card.Key, card.CardReader));
        });

        [Fact]
        public void BackAndNextWalkThePagesAndCancelSavesNothing() => Ui(() =>
        {
            Setup(registered: false);
            Configure c = Show(new Configure());
            Button next = F<Button>(c, "buttonNext"), back = F<Button>(c, "buttonBack"), cancel = F<Button>(c, "buttonCancel");
            // Exactly one of the four page panels is visible; Single throws if none or several
            // are.
            Func<int> page = () => Enumerable.Range(1, 4).Single(i => F<Control>(c, "tableLayoutPage" + i).Visible);
            Assert.Equal((1, false), (page(), back.Enabled));
            next.PerformClick();
            next.PerformClick();
            next.PerformClick();
            // On the last page Next is disabled.
            Assert.Equal((4, false), (page(), next.Enabled));
            back.PerformClick();
            // Leaving the last page turns the Finish text back to Cancel and enables Next again.
            Assert.Equal((3, true, R("ButtonCancel")), (page(), next.Enabled, cancel.Text));
            back.PerformClick();
            back.PerformClick();
            Assert.Equal((1, false), (page(), back.Enabled));
            bool opened = false;
            // Cancel is expected to ask through one of the program's own forms; the handler notes
            // that it opened and closes it.
            new Dialogs().Then(w => { opened = true; w.Close(); });
            cancel.PerformClick();
            Assert.True(opened);
            // After Cancel no settings file may exist.
            Assert.False(File.Exists(SettingsFile));
        });

        [Fact]
        public void TestButtonsReachTheServerDirectlyAndThroughTheProxy() => Ui(() =>
        {
            Setup(registered: false);
            Configure c = Show(new Configure());
            F<TextBox>(c, "textBoxHostName").Text = "127.0.0.1";
            NumericUpDown port = F<NumericUpDown>(c, "numericPortNumber");
            // The test expects a server answering on 4616 and nothing listening on 4615.
            port.Value = 4616;
            var dialogs = new Dialogs();
            // The click handlers are called directly with a null sender.
            Action testServer = () => Call(c, "buttonTestServer_Click", null, EventArgs.Empty);
            Action testIdentification = () => Call(c, "buttonTestIdentification_Click", null, EventArgs.Empty);
            testServer();
            F<TextBox>(c, "textBoxID").Text = "ACC1";
            F<TextBox>(c, "textBoxKey").Text = "KEY1";
            testIdentification();
            // The "Unknown account" text expected below comes from the server, not from the
            // resources.
            F<TextBox>(c, "textBoxKey").Text = "KEY2";
            testIdentification();
            port.Value = 4615;
            testServer();
            // The server's refusal of the unknown key, then the closed port.
            Assert.Equal(new[] { R("TestSuccess"), R("TestSuccess"), "Unknown account", R("digiCentralConnectionFailed") }, dialogs.Texts);
            port.Value = 4616;
            // The same server test is repeated through an authenticated SOCKS5 proxy.
            Call(F<CheckBox>(c, "checkBoxUseProxy"), "OnClick", EventArgs.Empty);
            F<RadioButton>(c, "radioButtonSOCKS5").Checked = true;
            F<TextBox>(c, "textBoxProxyServer").Text = "127.0.0.1";
            F<NumericUpDown>(c, "numericProxyPortNumber").Value = 1080;
            F<TextBox>(c, "textBoxProxyUsername").Text = "valnenix-socks";
            F<TextBox>(c, "textBoxProxyPassword").Text = "socks-pass";
            testServer();
            // Only the text of this last test is checked.
            Assert.Equal(R("TestSuccess"), dialogs.Texts.Last());
        });

        [Fact]
        public void TestCardAcceptsTheCompanyCardAndRefusesTheDriverCard() => Ui(() =>
        {
            Setup(registered: false);
            Configure c = Show(new Configure());
            // Two Next clicks reach the card reader page.
            F<Button>(c, "buttonNext").PerformClick();
            F<Button>(c, "buttonNext").PerformClick();
            ComboBox readers = F<ComboBox>(c, "comboBoxCardReader");
            var dialogs = new Dialogs();
            // Going by the test's name, the first reader holds the company card and the second the
            // driver card.
            foreach (string reader in new[] { "Virtual PCD 00 00", "Virtual PCD 00 01" })
            {
                readers.SelectedItem = reader;
                // Checks that the name was taken as the selection before the test button is
                // pressed.
                Assert.Equal(reader, readers.SelectedItem);
                F<Button>(c, "butTestCardReader").PerformClick();
            }
            Assert.Equal(new[] { R("TestSuccess"), R("ReadCardFailed") }, dialogs.Texts);
        });

        [Fact]
        public void ServicesPageOffersToStartTheServiceAndStopsItFromTheMenu() => Ui(() =>
        {
            Setup(registered: true);
            // Yes answers the prompt to start the service that the Wizard shows when it opens.
            var dialogs = new Dialogs(DialogResult.Yes);
            Wizard w = Show(new Wizard());
            Assert.Equal(new[] { R("StartServicePrompt") }, dialogs.Texts);
            ListView services = F<ListView>(w, "listViewServices");
            // Columns in order: name, state, start mode and logon account.
            Assert.Equal(new[] { ServiceName, "Running", "Auto", "LocalSystem" }, services.Items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(i => i.Text));
            Assert.Equal(string.Format(R("ServiceStatus"), ServiceName, "Running"), F<Label>(w, "labelServiceStatus").Text);
            services.Items[0].Selected = true;
            // The handler receives the Stop menu item as sender and acts on the selected row.
            Call(w, "contextMenuServices_Click", F<object>(w, "toolStripMenuItemStop"), EventArgs.Empty);
            Assert.Equal("Stopped", services.Items[0].SubItems[1].Text);
        });

        [Fact]
        public void ServiceDialogStartsStopsAndChangesLogOnAndStartMode() => Ui(() =>
        {
            Setup(registered: true);
            // The Func queries WMI again on each call, so reads see current values rather than a
            // stale object.
            Func<ManagementObject> service = () => new ManagementObject("Win32_Service.Name='" + ServiceName + "'");
            var dialogs = new Dialogs();
            Service s = Show(new Service(service()));
            Label state = F<Label>(s, "labelServiceStatus");
            F<Button>(s, "butStart").PerformClick();
            Assert.Equal("Running", state.Text);
            F<Button>(s, "butStop").PerformClick();
            Assert.Equal("Stopped", state.Text);
            F<RadioButton>(s, "radioButtonSpecificAccount").Checked = true;
            F<TextBox>(s, "textBoxAccountName").Text = "svc";
            F<TextBox>(s, "textBoxPassword").Text = "a";
            F<TextBox>(s, "textBoxConfirmPassword").Text = "b";
            // Index 1 is expected to be Manual, as checked after the successful apply.
            F<ComboBox>(s, "comboBoxStartupType").SelectedIndex = 1;
            Button apply = F<Button>(s, "buttonApply");
            apply.PerformClick();
            // A password mismatch leaves Apply enabled and the logon account unchanged.
            Assert.Equal((R("PasswordMismatch"), true, "LocalSystem"), (dialogs.Texts.Last(), apply.Enabled, service()["StartName"]));
            F<TextBox>(s, "textBoxConfirmPassword").Text = "a";
            apply.PerformClick();
            // After a successful apply, Apply is disabled and a reboot notice is shown.
            Assert.Equal((R("AccountChangeRequiresReboot"), false), (dialogs.Texts.Last(), apply.Enabled));
            Assert.Equal(("svc", "Manual"), (service()["StartName"], service()["StartMode"]));
            Assert.Equal("Manual", F<ComboBox>(s, "comboBoxStartupType").Text);
        });

        [Fact]
        public void SaveStoresNetworkLoggingAndEditedCardsAndOffersARestart() => Ui(() =>
        {
            // A saved settings file makes the Wizard open with these values.
            Setup(registered: false, saved: s =>
            {
                (s.HostName, s.PortNumber) = ("127.0.0.1", 4616);
                s.CompanyCardSettings.Add(new CompanyCardSetting { AccountID = "A1", Key = "KEY1", CardReader = "Reader 1" });
            });
            // Message boxes are answered in turn: No for the first, OK after that.
            var dialogs = new Dialogs(DialogResult.No);
            Wizard w = Show(new Wizard());
            Button save = F<Button>(w, "buttonSave");
            // Save stays disabled until a field changes.
            Assert.False(save.Enabled);
            F<TextBox>(w, "textBoxHostName").Text = "127.0.0.2";
            Assert.True(save.Enabled);
            F<NumericUpDown>(w, "numericPortNumber").Value = 5000;
            F<CheckBox>(w, "checkBoxUseProxy").Checked = true;
            Assert.True(F<TextBox>(w, "textBoxProxyUsername").Enabled);
            // Turning off instruction logging is expected to disable the data logging box.
            F<CheckBox>(w, "checkBoxNetworkInstructionReceived").Checked = false;
            Assert.False(F<CheckBox>(w, "checkBoxNetworkDataReceived").Enabled);
            F<CheckBox>(w, "checkBoxSerialDataSent").Checked = true;
            TreeView tree = F<TreeView>(w, "treeView");
            // Selecting this tree node shows the company card list.
            tree.SelectedNode = tree.Nodes.Find("nodeCompanyCards", true).Single();
            ListView cards = F<ListView>(w, "listViewCompanyCards");
            // Rows are keyed by reader name.
            ListViewItem row = cards.Items["Reader 1"];
            row.Selected = true;
            // The double-click opens a card editor form; the handler changes the ID, runs its
            // identification test, which records TestSuccess, and confirms with OK.
            dialogs.Then(f =>
            {
                F<TextBox>(f, "textBoxID").Text = "ACC1";
                F<Button>(f, "buttonTestIdentification").PerformClick();
                F<Button>(f, "buttonOK").PerformClick();
            });
            // The click point lies inside the row's bounds, so the handler can hit-test it.
            Call(w, "listViewCompanyCards_MouseDoubleClick", cards, new MouseEventArgs(MouseButtons.Left, 2, row.Bounds.X + 2, row.Bounds.Y + 2, 0));
            Assert.Equal("ACC1", row.SubItems[1].Text);
            // Moving a row up or down, the first and last and a connected reader's not yet edited,
            // keeps each row and its reader name.
            string[] names = cards.Items.Cast<ListViewItem>().Select(i => i.Name).OrderBy(n => n).ToArray();
            foreach (string name in names)
                foreach (string move in new[] { "toolStripButtonMoveUp_Click", "toolStripButtonMoveDown_Click" })
                {
                    // Only one row is selected before each move.
                    cards.SelectedItems.Clear();
                    cards.Items[name].Selected = true;
                    Call(w, move, null, EventArgs.Empty);
                }
            Assert.Equal(names, cards.Items.Cast<ListViewItem>().Select(i => i.Name).OrderBy(n => n));
            save.PerformClick();
            // TestSuccess comes from the editor's identification test, then SettingsChanged offers
            // the restart.
            Assert.Equal(new[] { R("TestSuccess"), R("SettingsChanged") }, dialogs.Texts);
            Assert.False(save.Enabled);
            ApplicationSettings.LoadSettings();
            ApplicationSettings s = ApplicationSettings.Default;
            // Checking the proxy box alone is expected to store SOCKS4.
            Assert.Equal(("127.0.0.2", 5000, ProxyOptions.SOCKS4, false, true),
                (s.HostName, s.PortNumber, s.UseProxy, s.LogSocketInstructionsReceived, s.LogReaderDataSent));
            // The rows of the connected readers were never edited, so only the saved card is kept.
            var card = (CompanyCardSetting)Assert.Single(s.CompanyCardSettings);
            Assert.Equal(("ACC1", "KEY1", "Reader 1"), (card.AccountID, card.Key, card.CardReader));
        });

        [Fact]
        public void SaveRefusesAReaderChosenTwiceAndDeleteEmptiesACard() => Ui(() =>
        {
            // R1 is chosen twice, which Save must refuse.
            Setup(registered: false, saved: s =>
            {
                foreach (string reader in new[] { "R1", "R1", "R2" })
                    s.CompanyCardSettings.Add(new CompanyCardSetting { AccountID = "A", Key = "K", CardReader = reader });
            });
            // OK answers the duplicate warning and Yes the delete prompt; No goes to the next box
            // after those.
            var dialogs = new Dialogs(DialogResult.OK, DialogResult.Yes, DialogResult.No);
            Wizard w = Show(new Wizard());
            Button save = F<Button>(w, "buttonSave");
            F<TextBox>(w, "textBoxHostName").Text = "127.0.0.3";
            save.PerformClick();
            // The refused save leaves Save enabled, and the changed host name is not written.
            Assert.Equal((string.Format(R("CardReaderAlreadySelected"), "R1"), true), (dialogs.Texts.Last(), save.Enabled));
            Assert.DoesNotContain("127.0.0.3", File.ReadAllText(SettingsFile));
            TreeView tree = F<TreeView>(w, "treeView");
            tree.SelectedNode = tree.Nodes.Find("nodeCompanyCards", true).Single();
            // The first row named R1 is picked.
            F<ListView>(w, "listViewCompanyCards").Items.Cast<ListViewItem>().First(i => i.Name == "R1").Selected = true;
            Call(w, "toolStripButtonDelete_Click", null, EventArgs.Empty);
            Assert.Equal(R("DeletePrompt"), dialogs.Texts.Last());
            save.PerformClick();
            ApplicationSettings.LoadSettings();
            // Delete empties one of the two R1 cards, so the save succeeds and one card per reader
            // remains.
            Assert.Equal(new[] { "R1", "R2" }, ApplicationSettings.Default.CompanyCardSettings.Cast<CompanyCardSetting>().Select(s => s.CardReader).OrderBy(r => r));
        });

        [Fact]
        public void AboutAndAssembliesPagesDescribeTheProgram() => Ui(() =>
        {
            Setup(registered: false);
            Wizard w = Show(new Wizard());
            Version v = typeof(Wizard).Assembly.GetName().Version;
            Assert.Equal(string.Format("Version {0}.{1:00}.{2}.{3}", v.Major, v.Minor, v.Build, v.Revision), F<Label>(w, "LabelVersion").Text);
            Assert.Equal("Language: " + R("Language"), F<Label>(w, "LabelResourceLanguage").Text);
            // A referenced assembly is expected among the listed ones.
            Assert.Contains("Valnenix.digiDevice", F<ListView>(w, "listViewAssembly").Items.Cast<ListViewItem>().Select(i => i.Text));
        });

        [Fact]
        public void EventLogMarksTheDaysThatHaveALogFileAndOpensThem() => Ui(() =>
        {
            Setup(registered: false);
            // The log folder comes from the fresh default settings.
            string folder = ApplicationSettings.Default.LogFolder;
            // A file named after a day three days back, such as 2020-01-05.log for a yyyy-MM-dd
            // date, marks that day as logged.
            DateTime day = DateTime.Today.AddDays(-3);
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, day.ToString("yyyy-MM-dd") + ".log"), "");
            Wizard w = Show(new Wizard());
            var calendar = F<Pabo.Calendar.MonthCalendar>(w, "calendarEventLog");
            Assert.True(calendar.GetDateInfo(day).Single().BoldedDate);
            Assert.Empty(calendar.GetDateInfo(day.AddDays(1)));
            // The earliest logged day becomes the calendar's first date, and the link carries the
            // folder path.
            Assert.Equal((day, folder), (calendar.MinDate, F<LinkLabel>(w, "linkLabelLogFolder").Links[0].LinkData));
            // The desktop's opener, here one that records what it is given.
            string bin = Path.Combine(folder, "bin"), opened = Path.Combine(folder, "opened");
            Directory.CreateDirectory(bin);
            // The script appends its first argument to the "opened" file, one line per call.
            File.WriteAllText(Path.Combine(bin, "xdg-open"), "#!/bin/sh\necho \"$1\" >> '" + opened + "'\n");
            Process.Start("chmod", "+x " + Path.Combine(bin, "xdg-open")).WaitForExit();
            // Prepending bin with a colon separator makes this script the first xdg-open found on
            // the Unix PATH.
            Environment.SetEnvironmentVariable("PATH", bin + ":" + Environment.GetEnvironmentVariable("PATH"));
            // The day after has no log file, so only the second double-click and the folder link
            // should reach the opener.
            Call(w, "calendarEventLog_DayDoubleClick", calendar, new Pabo.Calendar.DayClickEventArgs(day.AddDays(1).ToShortDateString()));
            Call(w, "calendarEventLog_DayDoubleClick", calendar, new Pabo.Calendar.DayClickEventArgs(day.ToShortDateString()));
            var link = F<LinkLabel>(w, "linkLabelLogFolder").Links[0];
            Call(w, "linkLabelLogFolder_LinkClicked", w, new LinkLabelLinkClickedEventArgs(link));
            // The opener runs as a separate process, so the file is polled up to 50 times 100 ms
            // for both lines.
            for (int i = 0; i < 50 && (!File.Exists(opened) || File.ReadAllLines(opened).Length < 2); i++)
                Pump(100);
            // Ordering by length puts the folder first, since the log file path extends it.
            Assert.Equal(new[] { folder, Path.Combine(folder, day.ToString("yyyy-MM-dd") + ".log") }, File.ReadAllLines(opened).OrderBy(l => l.Length));
        });

        [Fact]
        public void ClosingWithUnsavedChangesAsksFirst() => Ui(() =>
        {
            Setup(registered: false);
            // No refuses the first discard prompt and keeps the window; Yes accepts the second.
            var dialogs = new Dialogs(DialogResult.No, DialogResult.Yes);
            Wizard w = Show(new Wizard());
            F<TextBox>(w, "textBoxHostName").Text = "changed";
            w.Close();
            // The refused close leaves the form shown.
            Assert.True(w.Visible);
            w.Close();
            Assert.False(w.Visible);
            Assert.Equal(new[] { R("DiscardChanges"), R("DiscardChanges") }, dialogs.Texts);
        });
    }
}
