/*
 * Exercises the FTP client dialog against the devices of a sample world. Each test goes through
 * Open, which restores the laptop's ftp folder from the copy beside the test binaries, shows an
 * FTPClientForm for one device and disposes it once the test body ends, whether it passed or
 * threw. Listed reads the grid's name column and Log reads the operations log box. Listing ties a
 * user action to the next "folder listing of" line read back through Ui.StandInSaid, so grid
 * assertions run only after that answer has been handled. Connect sets the packet size before
 * clicking Connect, so every later transfer in a test uses that size. The last tests skip the
 * connection: they feed hand-built answers straight to ParseObexResponse and RefreshFolderListing,
 * and reach handlers by their method names through Ui.Call.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Telerik.WinControls.UI;
using Xunit;

namespace BluStack.Tests
{
    public class FTPClientTests
    {
        // Addresses as the stack hands them, least significant byte first
        private static readonly byte[] Laptop = { 0xA2, 0x31, 0x0F, 0xDC, 0x1B, 0x00 };
        /// <summary>
        /// Second device; the connect test expects it to have no folder browsing server, so a
        /// connect attempt on it must end in an error box.
        /// </summary>
        private static readonly byte[] Headset = { 0x17, 0x8E, 0x52, 0x3C, 0x0D, 0x00 };
        /// <summary>
        /// Folder holding the laptop's files as the server side sees them; tests add, delete and
        /// compare files here directly, next to what the dialog reports.
        /// </summary>
        private static readonly String Root = Path.Combine(Ui.World, "devices", "computer", "ftp");
        // Where the dialog downloads a file: the share path that the code names, under Mono a file
        // name in the working folder
        private const String Share = "C:\\Program Files\\Welsabex\\BluStack\\share\\";

        private static void Open(byte[] device, String name, Action<FTPClientForm> test)
        {
            // the laptop's folders as in the sample world
            Directory.Delete(Root, true);
            // Deleting before copying resets any file an earlier test added or removed (old.txt,
            // upload.txt, Café menu.txt, gone.txt); Directory.Delete with recursive true throws
            // when Root is absent, so the folder has to exist before the first test runs.
            Ui.CopyFolder(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "world", "devices", "computer", "ftp"), Root);
            Ui.Run(delegate
            {
                FTPClientForm form = new FTPClientForm(device, name);
                form.Show();
                try
                {
                    test(form);
                }
                finally
                {
                    // Disposing in finally closes the form even after a failed assertion, before
                    // the next test opens its own form.
                    form.Dispose();
                }
            });
        }

        private static String[] Listed(FTPClientForm form)
        {
            // Column 1 holds the item name, and the array keeps the grid's row order, which every
            // expected list below follows.
            return Ui.Get<DataGridView>(form, "dgFolderListing").Rows.Cast<DataGridViewRow>().Select(row => (String)row.Cells[1].Value).ToArray();
        }

        private static String Log(FTPClientForm form)
        {
            return Ui.Get<RadTextBox>(form, "radtxtFTPOperationsLog").Text;
        }

        // Does what the user does, then waits until the stand-in has answered a folder listing (it
        // prints its line once the dialog's handler is done with the answer) and checks the names.
        private static void Listing(FTPClientForm form, Action action, params String[] names)
        {
            long mark = Ui.Mark();
            action();
            // The mark is taken before the action, so a listing line printed earlier cannot end
            // the wait.
            Ui.Until(() => Ui.StandInSaid(mark).Contains("folder listing of"));
            Assert.Equal(names, Listed(form));
        }

        private static void Connect(FTPClientForm form, int packetSize = 1024, params String[] names)
        {
            // The value is set before the click so the session opens with it; the connect test
            // expects "PACKET SIZE 1024" in the log.
            Ui.Get<RadTrackBarElement>(form, "radTBPacketSize").Value = packetSize;
            // With no names given, the root listing of the restored folder is expected: Documents,
            // then log.csv.
            Listing(form, () => Ui.Click(Ui.Get<RadButton>(form, "radBtnConnect")), names.Length > 0 ? names : new[] { "Documents", "log.csv" });
        }

        private static void DoubleClick(FTPClientForm form, String name)
        {
            DataGridView grid = Ui.Get<DataGridView>(form, "dgFolderListing");
            // Column 1 and the row of the named item; a name that is not listed gives row index
            // -1.
            Ui.Call(grid, "OnCellDoubleClick", new DataGridViewCellEventArgs(1, Array.IndexOf(Listed(form), name)));
        }

        private static void Select(FTPClientForm form, String name)
        {
            DataGridView grid = Ui.Get<DataGridView>(form, "dgFolderListing");
            // Clearing first leaves exactly one selected row for the Delete button to act on.
            grid.ClearSelection();
            grid.Rows[Array.IndexOf(Listed(form), name)].Selected = true;
        }

        [Fact]
        public void ConnectShowsTheSessionAndTheRootListing()
        {
            Open(Laptop, "Bob Laptop", delegate (FTPClientForm form)
            {
                Connect(form);
                Assert.Equal("Connected", Ui.Get<RadLabelElement>(form, "radLblFTPClientStatus").Text);
                // The id must be a positive number with no leading zero, framed by exactly two
                // spaces on each side as the label prints it.
                Assert.Matches("^Session ID:  [1-9][0-9]*  $", Ui.Get<RadLabelElement>(form, "radLblFTPClientSession").Text);
                Assert.Matches("OK: SESSION ID [1-9][0-9]* PACKET SIZE 1024", Log(form));
                // Cell 4 holds the kind and cell 2 the size: the folder shows 0 and log.csv its
                // 14278 bytes, the size the download tests rely on.
                Assert.Equal(new object[] { "folder", 0, "file", 14278 }, Ui.Get<DataGridView>(form, "dgFolderListing").Rows.Cast<DataGridViewRow>().SelectMany(row => new[] { row.Cells[4].Value, row.Cells[2].Value }));
                Assert.True(Ui.Get<RadButton>(form, "radBtnDisconnect").Enabled);
                Assert.False(Ui.Get<RadButton>(form, "radBtnConnect").Enabled);
            });
        }

        [Fact]
        public void ADeviceWithoutAFolderBrowsingServerCannotBeConnected()
        {
            Open(Headset, "Carol Headset", delegate (FTPClientForm form)
            {
                // The answer is set up before the click because the error box appears during the
                // connect; shown collects the text of each box answered.
                var shown = Ui.Answer("OK");
                Ui.Click(Ui.Get<RadButton>(form, "radBtnConnect"));
                Ui.Until(() => shown.Count == 1);
                Assert.Equal("Error trying to connect to FTP Server", shown[0]);
                // Waiting for Connect to be enabled again shows the failed attempt has finished
                // before the status and grid are checked.
                Ui.Until(() => Ui.Get<RadButton>(form, "radBtnConnect").Enabled);
                Assert.Equal("Disconnected", Ui.Get<RadLabelElement>(form, "radLblFTPClientStatus").Text);
                Assert.Empty(Listed(form));
            });
        }

        [Fact]
        public void FoldersOpenUpGoesToTheParentAndHomeToTheRoot()
        {
            Open(Laptop, "Bob Laptop", delegate (FTPClientForm form)
            {
                Connect(form);
                Listing(form, () => DoubleClick(form, "Documents"), "notes.txt");
                Listing(form, () => Ui.Click(Ui.Get<RadButton>(form, "radBtnUp")), "Documents", "log.csv");
                Listing(form, () => DoubleClick(form, "Documents"), "notes.txt");
                Listing(form, () => Ui.Click(Ui.Get<RadButton>(form, "radBtnHome")), "Documents", "log.csv");
                // two listings asked for before the first one is answered: the second is shown as it is
                long mark = Ui.Mark();
                DoubleClick(form, "Documents");
                Ui.Click(Ui.Get<RadButton>(form, "radBtnHome"));
                // Counting two listing lines after the mark proves both answers were handled; the
                // grid then shows the root from the later Home click, although the Documents
                // request went out first.
                Ui.Until(() => Ui.StandInSaid(mark).Split('\n').Count(line => line.Contains("folder listing of")) == 2);
                Assert.Equal(new[] { "Documents", "log.csv" }, Listed(form));
            });
        }

        [Fact]
        public void ADoubleClickedFileIsDownloadedWholeOverSeveralPackets()
        {
            // Removing the earlier copy means the byte comparison below can only pass on a fresh
            // download; File.Delete does nothing when the file is not there.
            File.Delete(Share + "log.csv");
            Open(Laptop, "Bob Laptop", delegate (FTPClientForm form)
            {
                // Non-ASCII letters in both name and text check that the encoding survives in the
                // listing, the request and the saved file.
                File.WriteAllText(Path.Combine(Root, "Café menu.txt"), "Crème brûlée");
                Connect(form, 1024, "Documents", "Café menu.txt", "log.csv");
                RadProgressBarElement progress = Ui.Get<RadProgressBarElement>(form, "radPBFTPStatus");
                int progressSeen = 0;
                long mark = Ui.Mark();
                DoubleClick(form, "log.csv");
                // Checked right after the double-click: Home must already be disabled while the
                // transfer runs.
                Assert.False(Ui.Get<RadButton>(form, "radBtnHome").Enabled);
                Ui.Until(delegate
                {
                    // Sampling inside the wait catches an intermediate value: with 1024-byte
                    // packets the 14278 bytes cannot arrive in one packet, so a value between 1
                    // and 14277 shows the bar moved part way before the final listing.
                    if (progress.Maximum == 14278 && progress.Value1 > 0)
                    {
                        progressSeen = progress.Value1;
                    }
                    return Ui.StandInSaid(mark).Contains("folder listing of");
                });
                Assert.InRange(progressSeen, 1, 14277);
                Assert.Equal(File.ReadAllBytes(Path.Combine(Root, "log.csv")), File.ReadAllBytes(Share + "log.csv"));
                // More than one line naming the 14278-byte total means the file came back in
                // several GET answers, not one.
                Assert.True(Ui.StandInSaid(mark).Split('\n').Count(line => line.Contains("of 14278 bytes")) > 1);

                // A finished download ends with a new listing of the same folder, which is why
                // Listing can wait on it here.
                Listing(form, () => DoubleClick(form, "Café menu.txt"), "Documents", "Café menu.txt", "log.csv");
                Assert.Equal("Crème brûlée", File.ReadAllText(Share + "Café menu.txt"));
                // the saved file is open in another program: the download says why it fails, and ends
                using (new FileStream(Share + "log.csv", FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    // The share copy is held open with read sharing only, so writing it fails; the
                    // download must still end with a listing, and the log must carry the GET
                    // followed directly by an ERROR line.
                    Listing(form, () => DoubleClick(form, "log.csv"), "Documents", "Café menu.txt", "log.csv");
                }
                Assert.Contains("GET: log.csv" + Environment.NewLine + "ERROR: ", Log(form));
            });
        }

        [Fact]
        public void ADroppedFileIsUploadedWholeOverSeveralPacketsAndListed()
        {
            String local = Path.Combine(Ui.Root, "upload.txt");
            // 500 numbered lines make 4390 bytes (10 of 7 bytes, 90 of 8, 400 of 9), so at packet
            // size 1024 the upload needs several PutFTP calls.
            File.WriteAllText(local, String.Concat(Enumerable.Range(0, 500).Select(i => "line " + i + "\n")));
            Open(Laptop, "Bob Laptop", delegate (FTPClientForm form)
            {
                Connect(form);
                DataGridView grid = Ui.Get<DataGridView>(form, "dgFolderListing");
                long mark = Ui.Mark();
                // A file-drop payload that allows both Copy and Move; the grid must choose Copy
                // alone on drag enter.
                DragEventArgs drag = new DragEventArgs(new DataObject(DataFormats.FileDrop, new[] { local }), 0, 10, 10, DragDropEffects.Copy | DragDropEffects.Move, DragDropEffects.None);
                Ui.Call(grid, "OnDragEnter", drag);
                Assert.Equal(DragDropEffects.Copy, drag.Effect);
                // the file is open in another program that lets others read it
                using (new FileStream(local, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    // The test passes only if the dialog's read of the file can share it with the
                    // handle already open for reading.
                    Listing(form, () => Ui.Call(grid, "OnDragDrop", drag), "Documents", "log.csv", "upload.txt");
                }
                Assert.Equal(File.ReadAllBytes(local), File.ReadAllBytes(Path.Combine(Root, "upload.txt")));
                // More than one PutFTP line shows the upload was split across packets.
                Assert.True(Ui.StandInSaid(mark).Split('\n').Count(line => line.StartsWith("BluStackDll: PutFTP")) > 1);
            });
        }

        [Fact]
        public void DeleteRemovesTheSelectedFileAfterAYesButRefusesAFolder()
        {
            Open(Laptop, "Bob Laptop", delegate (FTPClientForm form)
            {
                File.WriteAllText(Path.Combine(Root, "old.txt"), "to be deleted");
                Connect(form, 1024, "Documents", "log.csv", "old.txt");
                Select(form, "Documents");
                // Two answers queued in order: OK for the folder refusal, Yes for the file
                // confirmation; shown[1] then holds the second box's text.
                var shown = Ui.Answer("OK", "Yes");
                Ui.Click(Ui.Get<RadButton>(form, "radBtnDelete"));
                // Checked right after the click with no wait: the refusal box has already been
                // shown and answered by then.
                Assert.Equal(new[] { "Folder deletion not allowed" }, shown);
                Select(form, "old.txt");
                Listing(form, () => Ui.Click(Ui.Get<RadButton>(form, "radBtnDelete")), "Documents", "log.csv");
                Assert.Equal("Do you really want to delete file old.txt?", shown[1]);
                Assert.False(File.Exists(Path.Combine(Root, "old.txt")));
                // The folder must survive the refused delete, while the file is gone after the
                // Yes.
                Assert.True(Directory.Exists(Path.Combine(Root, "Documents")));
            });
        }

        [Fact]
        public void AbortStopsATransferInProgressAfterAYes()
        {
            File.Delete(Share + "log.csv");
            Open(Laptop, "Bob Laptop", delegate (FTPClientForm form)
            {
                // At most 255 bytes a packet, the 14278-byte download needs at least 56 answers,
                // so it is still running when Abort is clicked.
                Connect(form, 255);
                RadProgressBarElement progress = Ui.Get<RadProgressBarElement>(form, "radPBFTPStatus");
                long mark = Ui.Mark();
                DoubleClick(form, "log.csv");
                Ui.Until(() => progress.Value1 > 0);
                // Queued only once progress shows, so the Yes goes to the cancel question and not
                // to an earlier box.
                var shown = Ui.Answer("Yes");
                Ui.Click(Ui.Get<RadButton>(form, "radBtnAbort"));
                Assert.Equal(new[] { "Do you really want to cancel the current operation?" }, shown);
                Ui.Until(() => Ui.StandInSaid(mark).Contains("AbortFTP"));
                // The log must end with the ABORT line and its success status, nothing after them.
                Assert.EndsWith("ABORT:" + Environment.NewLine + "STATUS: OK, SUCCESS" + Environment.NewLine, Log(form));
                Assert.Equal(0, progress.Value1);
                // The partial file stays in the share: longer than zero, shorter than the full
                // 14278 bytes.
                Assert.InRange(new FileInfo(Share + "log.csv").Length, 1, 14277);
                // After an abort the navigation comes back and Abort itself is switched off.
                Assert.True(Ui.Get<RadButton>(form, "radBtnHome").Enabled && !Ui.Get<RadButton>(form, "radBtnAbort").Enabled);
            });
        }

        [Fact]
        public void DisconnectEndsTheSessionAndClosingAsksAndDisconnects()
        {
            Open(Laptop, "Bob Laptop", delegate (FTPClientForm form)
            {
                Connect(form);
                long mark = Ui.Mark();
                Ui.Click(Ui.Get<RadButton>(form, "radBtnDisconnect"));
                // Status, grid and Connect button change at once after the click, while the
                // stack's DisconnectFTP call is only waited for.
                Assert.Equal("Disconnected", Ui.Get<RadLabelElement>(form, "radLblFTPClientStatus").Text);
                Assert.Empty(Listed(form));
                Assert.True(Ui.Get<RadButton>(form, "radBtnConnect").Enabled);
                Ui.Until(() => Ui.StandInSaid(mark).Contains("DisconnectFTP"));

                Connect(form);
                mark = Ui.Mark();
                // First close answered No keeps the form open; the second, answered Yes, closes it
                // and has to disconnect the live session.
                var shown = Ui.Answer("No", "Yes");
                form.Close();
                Assert.True(form.Visible);
                form.Close();
                Assert.Equal(new[] { "Are you sure?", "Are you sure?" }, shown);
                Assert.False(form.Visible);
                Assert.Contains("DisconnectFTP", Ui.StandInSaid(mark));
            });
        }

        [Fact]
        public void ThePacketSizeTrackBarShowsItsValue()
        {
            Open(Laptop, "Bob Laptop", delegate (FTPClientForm form)
            {
                RadTrackBarElement packetSize = Ui.Get<RadTrackBarElement>(form, "radTBPacketSize");
                packetSize.Value = 4096;
                // The label is checked after raising OnScroll on the hosting control, the event
                // the dialog is expected to react to.
                Ui.Call(packetSize.Control, "OnScroll", EventArgs.Empty);
                Assert.Equal("4096", Ui.Get<RadLabelElement>(form, "radLblObexPacketSize").Text);
            });
        }

        [Fact]
        public void AnAnswerIsLoggedWithItsStatus()
        {
            Open(Laptop, "Bob Laptop", delegate (FTPClientForm form)
            {
                File.WriteAllText(Path.Combine(Root, "gone.txt"), "soon gone");
                Connect(form, 1024, "Documents", "gone.txt", "log.csv");
                // Removed after the listing is shown, so the GET that follows asks for a file the
                // server no longer has.
                File.Delete(Path.Combine(Root, "gone.txt"));
                Listing(form, () => DoubleClick(form, "gone.txt"), "Documents", "log.csv");
                // The log names the status of the answer in words, followed by the refreshed
                // listing without the file.
                Assert.Contains("GET: gone.txt" + Environment.NewLine + "STATUS: NOT FOUND", Log(form));
            });
        }

        // An answer with one body header, laid out in native memory as the stack lays it out
        private static FTPClientForm.OBEXResponse Answer(byte code, byte header, byte[] data)
        {
            // Sixteen bytes on top of the data: two for the length, the other fourteen stay zero
            // after the data.
            byte[] value = new byte[data.Length + 16];
            // Two-byte big-endian header length counting the header id and the two length bytes,
            // as OBEX lays out a header: 200 data bytes give 203, stored as 0x00, 0xCB.
            value[0] = (byte)((data.Length + 3) >> 8);
            value[1] = (byte)(data.Length + 3);
            data.CopyTo(value, 2);
            IntPtr bytes = Marshal.AllocHGlobal(value.Length);
            Marshal.Copy(value, 0, bytes, value.Length);
            // A one-element header list whose value points at the native bytes built above.
            FTPClientForm.HeaderListElement element = new FTPClientForm.HeaderListElement { header = new FTPClientForm.Header { HId = header, HValue = bytes } };
            FTPClientForm.HeaderList list = new FTPClientForm.HeaderList { HeadPtr = Native(element), Temp = new FTPClientForm.Header() };
            return new FTPClientForm.OBEXResponse { code = code, headers = Native(list) };
        }

        private static IntPtr Native(object structure)
        {
            IntPtr pointer = Marshal.AllocHGlobal(Marshal.SizeOf(structure));
            // false because the memory is freshly allocated and holds no earlier structure to
            // release.
            Marshal.StructureToPtr(structure, pointer, false);
            return pointer;
        }

        [Fact]
        public void AListingThatComesInSeveralPacketsIsShownWhole()
        {
            Open(Laptop, "Bob Laptop", delegate (FTPClientForm form)
            {
                String header = "<?xml version=\"1.0\"?>\n<!DOCTYPE folder-listing SYSTEM \"obex-folder-listing.dtd\">\n";
                // Fills the grid first with Music, a.txt and b.txt, so the test can tell whether a
                // partial answer changes it.
                form.RefreshFolderListing(Encoding.UTF8.GetBytes(header + String.Format(FolderListingXml, "")));
                // opened while not connected: the stand-in drops the requests, and the answer comes from here
                DoubleClick(form, "Music");
                byte[] listing = Encoding.UTF8.GetBytes(header + "<folder-listing version=\"1.0\"><parent-folder/><file name=\"Crème brûlée.txt\"/></folder-listing>");
                // the first packet ends inside the two bytes of the è
                int cut = Array.IndexOf(listing, (byte)0xA8);
                form.ParseObexResponse(Answer(FTPClientForm.ObexResponseCode.Continue, FTPClientForm.ObexHeaderID.Body, listing.Take(cut).ToArray()));
                // A Continue answer alone leaves the previous listing in the grid.
                Assert.Equal(new[] { "Music", "a.txt", "b.txt" }, Listed(form));
                form.ParseObexResponse(Answer(FTPClientForm.ObexResponseCode.Success, FTPClientForm.ObexHeaderID.EndOfBody, listing.Skip(cut).ToArray()));
                // Only the EndOfBody answer completes the document; the parent-folder element
                // gives no row.
                Assert.Equal(new[] { "Crème brûlée.txt" }, Listed(form));
            });
        }

        [Theory]
        [InlineData(0x90, "CONTINUE")]
        [InlineData(0xA0, "OK, SUCCESS")]
        [InlineData(0x44, "NOT FOUND")]
        [InlineData(0x33, "33")]
        public void ResponseCodesAreNamed(int code, String name)
        {
            // Known codes get a name; an unknown one such as 0x33 is shown as its two hexadecimal
            // digits.
            Open(Laptop, "Bob Laptop", form => Assert.Equal(name, Ui.Call(form, "FTPGetObexResponseCode", (byte)code)));
        }

        [Fact]
        public void ModificationDatesAreShownDayFirst()
        {
            Open(Laptop, "Bob Laptop", delegate (FTPClientForm form)
            {
                // The compact yyyyMMddTHHmmssZ form is rewritten as dd/MM/yyyy HH:mm:ss, day
                // before month, with the hour kept as given; null gives an empty string.
                Assert.Equal("11/12/2026 02:14:30", Ui.Call(form, "parseUTCDate", "20261211T021430Z"));
                Assert.Equal("", Ui.Call(form, "parseUTCDate", new object[] { null }));
            });
        }

        /// <summary>
        /// {0} places an optional parent-folder element ahead of the items; b.txt has neither size
        /// nor modified attribute.
        /// </summary>
        private const String FolderListingXml = "<folder-listing version=\"1.0\">{0}<folder name=\"Music\" modified=\"20261201T101500Z\"/>"
            + "<file name=\"a.txt\" size=\"12\" modified=\"20261202T080000Z\"/><file name=\"b.txt\"/></folder-listing>";

        /// <summary>
        /// Three listings that differ only in DOCTYPE form, with or without an internal subset, and
        /// in the parent element must all give the same rows.
        /// </summary>
        [Theory]
        [InlineData("<!DOCTYPE folder-listing SYSTEM \"obex-folder-listing.dtd\">", "")]
        [InlineData("<!DOCTYPE folder-listing SYSTEM \"obex-folder-listing.dtd\">", "<parent-folder/>")]
        [InlineData("<!DOCTYPE folder-listing SYSTEM \"obex-folder-listing.dtd\" [ <!ATTLIST folder mem-type CDATA #IMPLIED> ]>", "<parent-folder/>")]
        public void AListingFillsTheGridWithItsFoldersAndFiles(String doctype, String parent)
        {
            Open(Laptop, "Bob Laptop", delegate (FTPClientForm form)
            {
                form.RefreshFolderListing(Encoding.ASCII.GetBytes("<?xml version=\"1.0\"?>\n" + doctype + "\n" + String.Format(FolderListingXml, parent)));
                // Cells 1 to 4 are name, size, date and kind; a missing size shows 0 and a missing
                // date an empty string.
                Assert.Equal(new object[] { "Music", 0, "01/12/2026 10:15:00", "folder", "a.txt", 12, "02/12/2026 08:00:00", "file", "b.txt", 0, "", "file" },
                    Ui.Get<DataGridView>(form, "dgFolderListing").Rows.Cast<DataGridViewRow>().SelectMany(row => new[] { row.Cells[1].Value, row.Cells[2].Value, row.Cells[3].Value, row.Cells[4].Value }));
            });
        }
    }
}
