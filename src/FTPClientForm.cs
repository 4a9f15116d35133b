/*
 * Browses, downloads, uploads and deletes files on a remote device over OBEX, using functions
 * exported by a native library, and shows the remote folder in a grid, with a log box and a
 * progress bar. Button and grid handlers start a SetPath, Get or Put through thin wrappers and
 * record it in lastOperation. The native side answers through a registered callback,
 * OnOBEXResponseHandler, which passes the response on to ParseObexResponse. While the response
 * code is Continue, that method keeps the transfer going packet by packet through the shared
 * fields fileFullPath, dataLength and offset; on the final response it unlocks the controls and
 * asks for a fresh folder listing. Listings are collected in folderListing, joined to a built-in
 * DTD and turned into grid rows by RefreshFolderListing. The callback may run off the UI thread,
 * so its control updates go through prebuilt delegates and Control.Invoke whenever InvokeRequired
 * is true.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Schema;
using System.IO;
using System.Runtime.InteropServices;
using Telerik.WinControls.UI;

namespace BluStack
{
    public partial class FTPClientForm : ShapedForm
    {
        /// <summary>
        /// Native entry points of BluStackDll.dll. Each one is called only through the matching
        /// private wrapper further down, which turns a missing library or entry point into a
        /// console message and a -1 result.
        /// </summary>
        [DllImport("BluStackDll.dll", EntryPoint = "InitFTPPConn", SetLastError = false)]
        private static extern int InitFTPPConn(byte[] bdaddr, ushort maxPckSize);

        [DllImport("BluStackDll.dll", EntryPoint = "DisconnectFTP", SetLastError = false)]
        private static extern int DisconnectFTP(byte[] bdaddr, uint ConnId);

        [DllImport("BluStackDll.dll", EntryPoint = "SetPathFTP", SetLastError = false)]
        private static extern int SetPathFTP(byte[] bdaddr, uint ConnId, byte flags, String path);

        [DllImport("BluStackDll.dll", EntryPoint = "GetFTP", SetLastError = false)]
        private static extern int GetFTP(byte[] bdaddr, uint ConnId, String name, String type);

        [DllImport("BluStackDll.dll", EntryPoint = "PutFTP", SetLastError = false)]
        private static extern int PutFTP(byte[] bdaddr, uint ConnId, uint Length, String name, byte[] data, ushort dataLength, byte lastPacket);

        [DllImport("BluStackDll.dll", EntryPoint = "AbortFTP", SetLastError = false)]
        private static extern int AbortFTP(byte[] bdaddr, uint ConnId);

        /// <summary>
        /// Registers the callback that receives every OBEX response. The constructor passes it a
        /// delegate kept in a static field, so the delegate stays reachable for as long as native
        /// code may call it.
        /// </summary>
        [DllImport("BluStackDll.dll", EntryPoint = "RegisterOBEXResponseHandler", SetLastError = false)]
        private static extern int RegisterOBEXResponseHandler(OBEXResponseHandlerDelegate aOBEXResponseHandlerDelegate);

        [DllImport("BluStackDll.dll", EntryPoint = "GetObexSessionFTP", SetLastError = false)]
        private static extern int GetObexSessionFTP(byte[] bdaddr, ref ObexSession obexSession);

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Controls created in InitializeComponent. The constructor, the handlers and the small UI
        /// helpers near the end read and change their state.
        /// </summary>
        private Telerik.WinControls.UI.RadTitleBar radTitleBar1;
        private RadPanel radPanel1;
        private RadStatusStrip radStatusStrip1;
        private ImageList imageList1;
        private RadLabelElement radLblFTPClientStatus;
        private RadPanel radPanel2;
        private RadButton radBtnConnect;
        private ImageList imageList2;
        private RadButton radBtnDisconnect;
        private RadPanel radPanel3;
        private RadToolStripSeparatorItem radToolStripSeparatorItem1;
        private RadLabelElement radLblFTPClientSession;
        private RadTextBox radtxtFTPOperationsLog;
        private DataGridView dgFolderListing;
        private RadTextBox radTxtRemoteDevice;
        private RadButton radBtnUp;
        private RadToolStripSeparatorItem radToolStripSeparatorItem2;
        private RadProgressBarElement radPBFTPStatus;
        private RadButton radBtnHome;
        private RadButton radBtnAbort;
        private RadLabelElement radLblFileStatus;
        private RadToolStripSeparatorItem radToolStripSeparatorItem3;
        private RadButton radBtnDelete;

        private RadTrackBarElement radTBPacketSize;
        private RadLabelElement radLabelElement1;
        /// <summary>
        /// Header identifiers that may appear in a response's header list. ParseObexResponse
        /// compares only against Length, Body and EndOfBody.
        /// </summary>
        public static class ObexHeaderID
        {
            public const byte Count = 0xC0;
            public const byte Name = 0x01;
            public const byte Type = 0x42;
            public const byte Length = 0xC3;
            public const byte Time = 0xC4;
            public const byte Description = 0x05;
            public const byte Target = 0x46;
            public const byte HTTP = 0x47;
            public const byte Body = 0x48;
            public const byte EndOfBody = 0x49;
            public const byte Who = 0x4A;
            public const byte ConnectionId = 0xCB;
            public const byte Parameters = 0x4C;
            public const byte AuthenticationChallenge = 0x4D;
            public const byte AuthenticationResponse = 0x4E;
            public const byte ObjectClass = 0x4F;
        }
        /// <summary>
        /// Both codes have 0x80 ORed in, so Continue is 0x90 and Success is 0xA0. The response code
        /// is compared against Continue to decide whether more packets follow.
        /// </summary>
        public static class ObexResponseCode
        {
            public const byte Continue = (0x10 | 0x80);
            public const byte Success = (0x20 | 0x80);
        }
                
        /// <summary>
        /// Filled by Marshal.PtrToStructure from the pointer the callback receives. The sequential
        /// layout and the inline six-byte BDADDR array set the field order the copy depends on;
        /// headers is either zero or a pointer to a HeaderList.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class OBEXResponse
        {
            public byte code;
            public ushort length;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public byte[] BDADDR;
            public byte DLCI;
            public IntPtr headers;
        }
        /// <summary>
        /// The form sets BDADDR and MaxObexPacketSize itself, and GetObexSessionFTP fills the rest
        /// through a ref parameter. In this form a ConnectionId of 0 means no session and
        /// 0xFFFFFFFF marks a failed connect.
        /// </summary>
        public struct ObexSession
        {
            public byte DLCI;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public byte[] BDADDR;
            public byte Version;
            public byte Flags;
            public ushort MaxObexPacketSize;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] Target;
            public uint ConnectionId;
            public byte Status;
        }

        /// <summary>
        /// How HValue is read depends on HId: for Length it points to four big-endian bytes, and
        /// for Body and EndOfBody it is read as a ByteSequence.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class Header
        {
            public byte HId;
            public IntPtr HValue;
        }
        [StructLayout(LayoutKind.Sequential)]
        public class ByteSequence
        {
            public ushort length;
            public IntPtr array;
        }
        /// <summary>
        /// One node of the native header list; next is zero on the last node, which ends the loop
        /// in ParseObexResponse.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class HeaderListElement
        {
            public Header header;
            public IntPtr next;
        }
        /// <summary>
        /// ParseObexResponse reads only HeadPtr and then follows each element's next pointer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class HeaderList
        {
            public IntPtr HeadPtr;
            public IntPtr TailPtr;
            public Header Temp;
            public IntPtr TravPtr;
        }
        
        /// <summary>
        /// Built in the constructor for DTD validation and used by RefreshFolderListing for every
        /// listing it parses.
        /// </summary>
        XmlReaderSettings settings;
        /// <summary>
        /// lastOperation selects the branch of ParseObexResponse. SetPath and Abort have no branch
        /// there, so responses that arrive while either is set are only logged.
        /// </summary>
        enum ObexOperation { SetPath, Get, Put, Abort };

        byte[] bdaddr;
        String friendlyName;

        ObexSession obexSession;

        /// <summary>
        /// Reopened for each Body header written in ParseObexResponse and closed straight after the
        /// write.
        /// </summary>
        FileStream fs;
        /// <summary>
        /// Local destination of a download, source of an upload, or the temp folder.xml path.
        /// Equality with that temp path is how the current Get is recognised as a folder listing.
        /// </summary>
        String fileFullPath;
        /// <summary>
        /// Grows by each Body chunk of a listing until the final response, when it is handed to
        /// RefreshFolderListing.
        /// </summary>
        byte[] folderListing;
        /// <summary>
        /// dataLength holds the total expected byte count and offset the number of bytes already
        /// written or sent. Downloads, uploads and listings share these two fields, so every new
        /// operation resets them.
        /// </summary>
        public UInt32 dataLength;
        public Int32 offset;

        ObexOperation lastOperation;
        /// <summary>
        /// Set by the Abort button and acted on only when the next Continue response arrives, where
        /// it triggers AbortFTP and is cleared.
        /// </summary>
        public bool waitingAbort;

        private RadLabelElement radLblObexPacketSize;
        private BackgroundWorker bWConnect;
        /// <summary>
        /// Static, so the delegate handed to native code is never left referenced from the native
        /// side alone.
        /// </summary>
        static OBEXResponseHandlerDelegate obexHandlerDelegate;
        private delegate void OBEXResponseHandlerDelegate(int status, IntPtr Params);
        RefreshFolderListingDelegate refreshFolderListingDelegate;
        AppendTextBoxLineDelegate appendTextBoxLineDelegate;
        SetProgressDelegate setProgressDelegate;
        SetMaximumDelegate setMaximumDelegate;
        ResetProgressDelegate resetProgressDelegate;
        EnableFolderListingDelegate enableFolderListingDelegate;
        EnableHomeButtonDelegate enableHomeButtonDelegate;
        EnableUpButtonDelegate enableUpButtonDelegate;
        EnableDeleteButtonDelegate enableDeleteButtonDelegate;
        EnableAbortButtonDelegate enableAbortButtonDelegate;
        /// <summary>
        /// Prepended to every received listing before parsing. It declares folder-listing with
        /// folder, file and parent-folder children and their attributes, so validation and
        /// attribute lookup work without an external DTD.
        /// </summary>
        private String obex_folder_listing_dtd =
        "<?xml version=\"1.0\"?>\r\n" +
        "<!DOCTYPE folder-listing [\r\n" +
        "<!-- DTD for the OBEX Folder-Listing Object -->\r\n" +
        "<!ELEMENT folder-listing ( folder | file | parent-folder )* >\r\n" +
        "<!ATTLIST folder-listing version CDATA \"1.0\">\r\n" +
        "<!ELEMENT file (#PCDATA)>\r\n" +
        "<!ATTLIST file name CDATA #REQUIRED>\r\n" +
        "<!ATTLIST file size CDATA #IMPLIED>\r\n" +
        "<!ATTLIST file type CDATA #IMPLIED>\r\n" +
        "<!ATTLIST file modified CDATA #IMPLIED>\r\n" +
        "<!ATTLIST file created CDATA #IMPLIED>\r\n" +
        "<!ATTLIST file accessed CDATA #IMPLIED>\r\n" +
        "<!ATTLIST file user-perm NMTOKEN #IMPLIED>\r\n" +
        "<!ATTLIST file group-perm NMTOKEN #IMPLIED>\r\n" +
        "<!ATTLIST file other-perm NMTOKEN #IMPLIED>\r\n" +
        "<!ATTLIST file group CDATA #IMPLIED>\r\n" +
        "<!ATTLIST file owner CDATA #IMPLIED>\r\n" +
        "<!ATTLIST file xml:lang NMTOKEN #IMPLIED>\r\n" +
        "<!ELEMENT folder (#PCDATA) >\r\n" +
        "<!ATTLIST folder name CDATA #REQUIRED>\r\n" +
        "<!ATTLIST folder size CDATA #IMPLIED>\r\n" +
        "<!ATTLIST folder modified CDATA #IMPLIED>\r\n" +
        "<!ATTLIST folder created CDATA #IMPLIED>\r\n" +
        "<!ATTLIST folder accessed CDATA #IMPLIED>\r\n" +
        "<!ATTLIST folder user-perm NMTOKEN #IMPLIED>\r\n" +
        "<!ATTLIST folder group-perm NMTOKEN #IMPLIED>\r\n" +
        "<!ATTLIST folder other-perm NMTOKEN #IMPLIED>\r\n" +
        "<!ATTLIST folder group CDATA #IMPLIED>\r\n" +
        "<!ATTLIST folder owner CDATA #IMPLIED>\r\n" +
        "<!ATTLIST folder xml:lang NMTOKEN #IMPLIED>\r\n" +
        "<!ELEMENT parent-folder EMPTY>\r\n" +
        "] >";
        /// <summary>
        /// Signatures for the UI updates that ParseObexResponse sends through Control.Invoke.
        /// </summary>
        private delegate void RefreshFolderListingDelegate(byte[] listing);
        private delegate void AppendTextBoxLineDelegate(String str);
        private delegate void SetMaximumDelegate(int maximum);
        private delegate void SetProgressDelegate(int step);
        private delegate void ResetProgressDelegate();
        private delegate void EnableFolderListingDelegate();
        private delegate void EnableHomeButtonDelegate();
        private delegate void EnableUpButtonDelegate();
        private delegate void EnableDeleteButtonDelegate();
        private delegate void EnableAbortButtonDelegate(bool enabled);

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Each wrapper returns the native result, or -1 when the library or entry point cannot be
        /// found; the exception text goes to the console.
        /// </summary>
        private int FTPRegisterHandlerOBEXResponse(OBEXResponseHandlerDelegate anObexResponseHandlerDelegate)
        {
            try
            {
                return RegisterOBEXResponseHandler(anObexResponseHandlerDelegate);
            }
            catch (DllNotFoundException e)
            {
                System.Console.WriteLine(e.ToString());
            }
            catch (EntryPointNotFoundException e)
            {
                System.Console.WriteLine(e.ToString());
            }
            return -1;
        }
        private int FTPAbort(byte[] bdaddr, uint ConnId)
        {
            try
            {
                return AbortFTP(bdaddr, ConnId);
            }
            catch (DllNotFoundException e)
            {
                System.Console.WriteLine(e.ToString());
            }
            catch (EntryPointNotFoundException e)
            {
                System.Console.WriteLine(e.ToString());
            }
            return -1;
        }
        private int FTPSetPath(byte[] bdaddr, uint ConnId, byte flags, String path)
        {
            try
            {
                return SetPathFTP(bdaddr, ConnId, flags, path);
            }
            catch (DllNotFoundException e)
            {
                System.Console.WriteLine(e.ToString());
            }
            catch (EntryPointNotFoundException e)
            {
                System.Console.WriteLine(e.ToString());
            }
            return -1;
        }
        private int FTPGet(byte[] bdaddr, uint ConnId, String name, String type)
        {
            try
            {
                return GetFTP(bdaddr, ConnId, name, type);
            }
            catch (DllNotFoundException e)
            {
                System.Console.WriteLine(e.ToString());
            }
            catch (EntryPointNotFoundException e)
            {
                System.Console.WriteLine(e.ToString());
            }
            return -1;
        }
        /// <summary>
        /// The native call takes lastPacket as a byte, so true is sent as 1 and false as 0.
        /// </summary>
        private int FTPPut(byte[] bdaddr, uint ConnId, uint Length, String name, byte[] data, ushort dataLength, Boolean lastPacket)
        {
            try
            {
                return PutFTP(bdaddr, ConnId, Length, name, data, dataLength, (byte)(lastPacket ? 1 : 0));
            }
            catch (DllNotFoundException e)
            {
                System.Console.WriteLine(e.ToString());
            }
            catch (EntryPointNotFoundException e)
            {
                System.Console.WriteLine(e.ToString());
            }
            return -1;
        }
        private int FTPConnect(byte[] bdaddr, ushort maxPckSize)
        {
            try
            {
                return InitFTPPConn(bdaddr, maxPckSize);
            }
            catch (DllNotFoundException e)
            {
                System.Console.WriteLine(e.ToString());
            }
            catch (EntryPointNotFoundException e)
            {
                System.Console.WriteLine(e.ToString());
            }
            return -1;
        }
        /// <summary>
        /// The native return value is dropped: any call that completes gives 0, and only a loading
        /// failure gives -1.
        /// </summary>
        private int FTPDisconnect(byte[] bdaddr, uint Id)
        {
            try
            {
                DisconnectFTP(bdaddr, Id);
                return 0;
            }
            catch (DllNotFoundException e)
            {
                System.Console.WriteLine(e.ToString());
            }
            catch (EntryPointNotFoundException e)
            {
                System.Console.WriteLine(e.ToString());
            }
            return -1;
        }
        
        /// <summary>
        /// status stays -1 if the call throws; bWConnect_DoWork accepts only 1 as success.
        /// </summary>
        private int FTPGetObexSession(byte[] bdaddr, ref ObexSession anObexSession)
        {
            int status = -1;
            try
            {
                status = GetObexSessionFTP(bdaddr, ref anObexSession);
            }
            catch (DllNotFoundException e)
            {
                System.Console.WriteLine(e.ToString());
            }
            catch (EntryPointNotFoundException e)
            {
                System.Console.WriteLine(e.ToString());
            }
            return status;
        }

        /// <summary>
        /// Maps a response byte to a log label. Codes with and without the 0x80 bit share a label,
        /// so 0xC4 and 0x44 both give "NOT FOUND", while an unlisted code such as 0xD3 falls to the
        /// default and prints as the two hex digits "D3".
        /// </summary>
        private String FTPGetObexResponseCode(byte response)
        {
            switch (response)
            {
                case (0x00):
                case (0x0F):
                    return ("RESERVED");
                case (0x10 | 0x80):
                    return ("CONTINUE");
                case (0x20 | 0x80):
                    return ("OK, SUCCESS");
                case (0x21 | 0x80):
                    return ("CREATED");
                case (0x22 | 0x80):
                    return ("ACCEPTED");
                case (0x24 | 0x80):
                    return ("NO CONTENT");
                case (0x41 | 0x80):
                    return ("UNAUTHORIZED");
                case (0x43 | 0x80):
                    return ("FORBIDDEN. REFUSED");
                case (0x44 | 0x80):
                    return ("NOT FOUND");
                case (0x45 | 0x80):
                    return ("METHOD NOT ALLOWED");
                case (0x48 | 0x80):
                    return ("REQUEST TIME OUT");
                case (0x49 | 0x80):
                    return ("CONFLICT");
                case (0x50 | 0x80):
                    return ("INTERNAL SERVER ERROR");
                case (0x51 | 0x80):
                    return ("NOT IMPLEMENTED");
                case (0x60 | 0x80):
                    return("DATABASE FULL");
                case (0x61 | 0x80):
                    return("DATABASE LOCKED");

                /* && new BT3.0 Response Codes added */
                case (0x10):
                    return ("CONTINUE");
                case (0x20):
                    return ("OK, SUCCESS");
                case (0x21):
                    return ("CREATED");
                case (0x22):
                    return ("ACCEPTED");
                case (0x24):
                    return ("NO CONTENT");
                case (0x41):
                    return ("UNAUTHORIZED");
                case (0x43):
                    return ("FORBIDDEN. REFUSED");
                case (0x44):
                    return ("NOT FOUND");
                case (0x45):
                    return ("METHOD NOT ALLOWED");
                case (0x48):
                    return ("REQUEST TIME OUT");
                case (0x49):
                    return ("CONFLICT");
                case (0x50):
                    return ("INTERNAL SERVER ERROR");
                case (0x51):
                    return ("NOT IMPLEMENTED");
                case (0x60):
                    return ("DATABASE FULL");
                case (0x61):
                    return ("DATABASE LOCKED");
                /* new BT3.0 Response Codes added &&*/
                default:
                    return (String.Format("{0:X2}", response));
            }
        }

        /// <summary>
        /// Entry point for the native callback. The raw response is copied into an OBEXResponse, a
        /// STATUS line is logged unless the code is Continue, and the response then drives
        /// ParseObexResponse.
        /// </summary>
        public void OnOBEXResponseHandler(int status, IntPtr Params)
        {
            OBEXResponse PMsg = new OBEXResponse();
            Marshal.PtrToStructure(Params, PMsg);
            if (PMsg.code != ObexResponseCode.Continue)
            {
                String txtLine = String.Format("STATUS: {0}", FTPGetObexResponseCode(PMsg.code));
                if (radtxtFTPOperationsLog.InvokeRequired)
                {
                    // Invoke blocks this thread until the UI thread has appended the line.
                    this.Invoke(appendTextBoxLineDelegate, new object[] { txtLine });
                }
                else
                {
                    this.AppendTextBoxLine(txtLine);
                }
            }
            ParseObexResponse(PMsg);
        }
        /// <summary>
        /// Runs after each response and acts on lastOperation. For Get it stores any Length and
        /// Body headers, then either asks for the next part, sends a pending abort, or finishes up.
        /// For Put it sends the next chunk on Continue, or finishes up and reloads the listing.
        /// </summary>
        public void ParseObexResponse(OBEXResponse response)
        {
            if (lastOperation == ObexOperation.Get)
            {
                if (response.headers != IntPtr.Zero)
                {
                    // The header list is walked from HeadPtr along each element's next pointer
                    // until a zero pointer is reached.
                    HeaderList hlist = new HeaderList();
                    Marshal.PtrToStructure(response.headers, hlist);
                    IntPtr ptr = hlist.HeadPtr;
                    while (ptr != IntPtr.Zero)
                    {
                        HeaderListElement hlistElem = new HeaderListElement();
                        Marshal.PtrToStructure(ptr, hlistElem);
                        Header h = hlistElem.header;
                        if (h.HId == ObexHeaderID.Length)
                        {
                            byte[] value = new byte[4];
                        Marshal.Copy(h.HValue, value, 0, 4);
                        // Big-endian decode: the bytes 00 00 01 2C give 0x12C, that is 300.
                        UInt32 length = ((UInt32)value[0] << 24) + ((UInt32)value[1] << 16) + ((UInt32)value[2] << 8) + value[3];
                        // A zero length keeps the previous dataLength, which is the grid size set
                        // on double-click or the 0 set before a listing request. The progress
                        // maximum is set either way.
                        if (length != 0)	/* There could be a file transfer.Just update everything */
                            dataLength = length;
                        if (radStatusStrip1.InvokeRequired)
                        {
                            this.Invoke(setMaximumDelegate, new object[] { (int)dataLength });
                        }
                        else
                        {
                            SetProgressMaximum((int)dataLength);
                        }
                    }
                    if (h.HId == ObexHeaderID.Body || h.HId == ObexHeaderID.EndOfBody)
                        {
                        ByteSequence byseq = new ByteSequence();
                        Marshal.PtrToStructure(h.HValue, byseq);
                        // Traced numbers: a converted length of 13 becomes 12, 12 bytes are copied
                        // from HValue, and the 10 bytes after the first two become data and the
                        // progress step.
                        UInt16 headLength = Utils.ToBigEndian(byseq.length);
                        headLength--;

                        byte[] value = new byte[headLength];
                        Marshal.Copy(h.HValue, value, 0, headLength);

                        headLength = (ushort)(headLength - 2);//Discard header and length

                        byte[] data = new byte[headLength];
                        for (int i = 0; i < headLength; i++)
                            data[i] = ((value[2 + i] == 0) && fileFullPath.Equals("C:\\Windows\\Temp\\folder.xml")) ? (byte)0x0A : value[2 + i];
                        
                        if (radStatusStrip1.InvokeRequired)
                        {
                            this.Invoke(setProgressDelegate, new object[] { headLength });
                        }
                        else
                        {
                            SetProgress(headLength);
                        }
                        
                        if (fileFullPath.Equals("C:\\Windows\\Temp\\folder.xml"))
                        {
                            //A listing may come in several packets: it is shown once the last one is in
                            Array.Resize(ref folderListing, this.offset + headLength);
                            Array.Copy(data, 0, folderListing, this.offset, headLength);
                            this.offset += headLength;
                            if (response.code != ObexResponseCode.Continue)
                            {
                                if (dgFolderListing.InvokeRequired)
                                {
                                    this.Invoke(refreshFolderListingDelegate, new object[] { folderListing });
                                }
                                else
                                {
                                    RefreshFolderListing(folderListing);
                                }
                                //The next listing is gathered from the start, however soon it was asked for
                                this.offset = 0;
                            }
                        }
                        else
                        {
                            FileMode fileMode;

                            // The first chunk of a download (offset 0) creates or truncates the
                            // file, and later chunks append to it.
                            if (this.offset == 0)
                            {
                                fileMode = FileMode.Create;
                            }
                            else
                            {
                                fileMode = FileMode.Append;
                            }

                            bool success = false;
                            do
                            {
                                try
                                {
                                    fs = new FileStream(fileFullPath, fileMode);
                                    fs.Position = this.offset;
                                    fs.Write(data, 0, data.Length);
                                    success = true;
                                    fs.Close();
                                }
                                catch (Exception e)
                                {
                                    //The file cannot be written: say so instead of trying again
                                    if (fs != null)
                                    {
                                        fs.Close();
                                    }
                                    String txtLine = "ERROR: " + e.Message;
                                    if (radtxtFTPOperationsLog.InvokeRequired)
                                    {
                                        this.Invoke(appendTextBoxLineDelegate, new object[] { txtLine });
                                    }
                                    else
                                    {
                                        this.AppendTextBoxLine(txtLine);
                                    }
                                    // The break leaves the retry loop after the first failed
                                    // attempt, with success still false.
                                    break;
                                }
                            } while (!success);
                            // offset advances by the chunk length whether or not the write
                            // succeeded.
                            this.offset += headLength;
                        }
                    }
                        ptr = hlistElem.next;
                    }
                }
                // Continue means the server holds more of the object, so either the pending abort
                // is sent here or the next part is requested.
                if (response.code == ObexResponseCode.Continue)
                {
                    if (waitingAbort == true)
                    {
                        //Abort
                        FTPAbort(bdaddr, obexSession.ConnectionId);
                        // Recording Abort means later responses fall through both branches of this
                        // method and are only logged.
                        lastOperation = ObexOperation.Abort;
                        if (radtxtFTPOperationsLog.InvokeRequired)
                        {
                            this.Invoke(appendTextBoxLineDelegate, new object[] { "ABORT:" });
                        }
                        else
                        {
                            this.AppendTextBoxLine("ABORT: ");
                        }
                        if (radStatusStrip1.InvokeRequired)
                        {
                            this.Invoke(resetProgressDelegate);
                        }
                        else
                        {
                            ResetProgress();
                        }
                        waitingAbort = false;
                        return;
                    }
                    //Still more parts to get
                    FTPGet(bdaddr, obexSession.ConnectionId, null, null);
                    // A Get with neither name nor type asks for the next part of the object
                    // already being fetched.
                    lastOperation = ObexOperation.Get;
                    return;
                }

                // A final Get response clears the progress bar and re-enables the buttons and the
                // grid, whether it ended a download or a listing.
                if (radStatusStrip1.InvokeRequired)
                {
                    this.Invoke(resetProgressDelegate);
                }
                else
                {
                    ResetProgress();
                }
                if (radBtnHome.InvokeRequired)
                {
                    this.Invoke(enableHomeButtonDelegate);
                }
                else
                {
                    EnableHomeButton();
                }
                if (radBtnUp.InvokeRequired)
                {
                    this.Invoke(enableUpButtonDelegate);
                }
                else
                {
                    EnableUpButton();
                }
                if (radBtnDelete.InvokeRequired)
                {
                    this.Invoke(enableDeleteButtonDelegate);
                }
                else
                {
                    EnableDeleteButton();
                }

                if (radBtnAbort.InvokeRequired)
                {
                    this.Invoke(enableAbortButtonDelegate, new object[] { false });
                }
                else
                {
                    EnableAbortButton(false);
                }
                if (dgFolderListing.InvokeRequired)
                {
                    this.Invoke(enableFolderListingDelegate);
                }
                else
                {
                    EnableFolderListing();
                }

                if (fileFullPath.Equals("C:\\Windows\\Temp\\folder.xml") == false)
                {
                    //Get Folder listing
                    FTPGet(bdaddr, obexSession.ConnectionId, null, "x-obex/folder-listing");
                    // After a file download the listing is fetched again; the fields are reset so
                    // its Body chunks start a new folderListing at offset 0. For a finished
                    // listing the path check above skips this step.
                    lastOperation = ObexOperation.Get;
                    fileFullPath = ("C:\\Windows\\Temp\\folder.xml");
                    dataLength = 0;
                    this.offset = 0;
                    if (radtxtFTPOperationsLog.InvokeRequired)
                    {
                        this.Invoke(appendTextBoxLineDelegate, new object[] { "GET: FOLDER LISTING" });
                    }
                    else
                    {
                        this.AppendTextBoxLine("GET: FOLDER LISTING");
                    }
                    return;
                }
            }
            else if (lastOperation == ObexOperation.Put)
            {
                // A Continue answer to a Put asks for the next chunk, unless an abort is pending.
                if (response.code == ObexResponseCode.Continue)
                {
                    if (waitingAbort == false)
                    {
                        ushort packetSize;
                        //Send more data if any
                        int headerSize = (1) /* HI */ + (2) /* Header LENGTH*/ +
                            3 /* Body HEADER Info*/
                            + 5 /* Connection ID Header (1 hi + 4 value) */;

                        bool lastPacket;
                        // headerSize is 1+2+3+5 = 11. With dataLength 1000, offset 500 and a
                        // packet size of 512, 500+11 = 511 fits, so the last 500 bytes go out as
                        // the final packet; at offset 0, 1011 does not fit and a 501-byte chunk is
                        // sent.
                        if ((long)dataLength - offset + headerSize <= (long)obexSession.MaxObexPacketSize)
                        {
                            packetSize = (ushort)((long)dataLength - offset);
                            lastPacket = true;
                        }
                        else
                        {
                            packetSize = (ushort)(obexSession.MaxObexPacketSize - headerSize);
                            lastPacket = false;
                        }

                        byte[] buffer = new byte[packetSize];
                        // The file is opened again for each chunk and read from offset, so it must
                        // stay readable for the whole upload.
                        FileStream file = new FileStream(fileFullPath, FileMode.Open, FileAccess.Read, FileShare.Read);
                        BinaryReader reader = new BinaryReader(file);

                        file.Position = offset;
                        reader.Read(buffer, 0, packetSize);
                        file.Close();

                        offset += packetSize;
                        if (radStatusStrip1.InvokeRequired)
                        {
                            this.Invoke(setProgressDelegate, new object[] { packetSize });
                        }
                        else
                        {
                            SetProgress(packetSize);
                        }

                        // Follow-up packets carry no Name and a Length of 0; both were sent with
                        // the first packet from dgFolderListing_DragDrop.
                        FTPPut(bdaddr, obexSession.ConnectionId, 0, null, buffer, packetSize, lastPacket);
                        lastOperation = ObexOperation.Put;
                        return;
                    }
                    else
                    {
                        //Abort
                        FTPAbort(bdaddr, obexSession.ConnectionId);
                        // Recording Abort means later responses are only logged. The grid and
                        // buttons are unlocked here because no final Put response will be handled.
                        lastOperation = ObexOperation.Abort;
                        if (radtxtFTPOperationsLog.InvokeRequired)
                        {
                            this.Invoke(appendTextBoxLineDelegate, new object[] { "ABORT:" });
                        }
                        else
                        {
                            this.AppendTextBoxLine("ABORT: ");
                        }
                        if (dgFolderListing.InvokeRequired)
                        {
                            this.Invoke(enableFolderListingDelegate);
                        }
                        else
                        {
                            EnableFolderListing();
                        }
                        if (radStatusStrip1.InvokeRequired)
                        {
                            this.Invoke(resetProgressDelegate);
                        }
                        else
                        {
                            ResetProgress();
                        }
                        if (radBtnHome.InvokeRequired)
                        {
                            this.Invoke(enableHomeButtonDelegate);
                        }
                        else
                        {
                            EnableHomeButton();
                        }
                        if (radBtnUp.InvokeRequired)
                        {
                            this.Invoke(enableUpButtonDelegate);
                        }
                        else
                        {
                            EnableUpButton();
                        }
                        if (radBtnDelete.InvokeRequired)
                        {
                            this.Invoke(enableDeleteButtonDelegate);
                        }
                        else
                        {
                            EnableDeleteButton();
                        }
                        if (radBtnAbort.InvokeRequired)
                        {
                            this.Invoke(enableAbortButtonDelegate, new object[] { false });
                        }
                        else
                        {
                            EnableAbortButton(false);
                        }
                        waitingAbort = false;
                        return;
                    }
                }

                //Just update last operation and unlock GUI
                if (radStatusStrip1.InvokeRequired)
                {
                    // Any other Put response ends an upload or a delete. Progress is cleared and
                    // the navigation buttons re-enabled; the grid and the Delete button come back
                    // when the listing requested below finishes.
                    this.Invoke(resetProgressDelegate);
                }
                else
                {
                    ResetProgress();
                }
                if (radBtnHome.InvokeRequired)
                {
                    this.Invoke(enableHomeButtonDelegate);
                }
                else
                {
                    EnableHomeButton();
                }
                if (radBtnUp.InvokeRequired)
                {
                    this.Invoke(enableUpButtonDelegate);
                }
                else
                {
                    EnableUpButton();
                }
                if (radBtnAbort.InvokeRequired)
                {
                    this.Invoke(enableAbortButtonDelegate, new object[] { false });
                }
                else
                {
                    EnableAbortButton(false);
                }
                //Update last operation
                FTPGet(bdaddr, obexSession.ConnectionId, null, "x-obex/folder-listing");
                // The listing request resets path, length and offset so that its Body chunks
                // collect into folderListing from the start.
                lastOperation = ObexOperation.Get;
                fileFullPath = ("C:\\Windows\\Temp\\folder.xml");
                dataLength = 0;
                this.offset = 0;
                if (radtxtFTPOperationsLog.InvokeRequired)
                {
                    this.Invoke(appendTextBoxLineDelegate, new object[] { "GET: FOLDER LISTING" });
                }
                else
                {
                    this.AppendTextBoxLine("GET: FOLDER LISTING");
                }
            }
        }

        /// <summary>
        /// Stores the device address and name, builds the grid columns, prebuilds the Invoke
        /// delegates, registers the OBEX callback and prepares the XML settings. No connection is
        /// made until Connect is pressed.
        /// </summary>
        public FTPClientForm(byte[] bdaddr, String friendlyName)
        {
            this.bdaddr = bdaddr;
            this.friendlyName = friendlyName;
            obexSession.ConnectionId = 0;
            InitializeComponent();
            // Column order is fixed: 0 icon, 1 name, 2 size, 3 modified, 4 hidden type. The
            // handlers read Cells[1], Cells[2] and Cells[4] by these positions.
            DataGridViewImageColumn imageColumn = new DataGridViewImageColumn();
            imageColumn.Name = "icon";
            imageColumn.HeaderText = String.Empty;
            imageColumn.Width = 25;
            imageColumn.Resizable = DataGridViewTriState.False;
            dgFolderListing.Columns.Add(imageColumn);
            DataGridViewTextBoxColumn textColumn = new DataGridViewTextBoxColumn();
            textColumn.Name = "name";
            textColumn.HeaderText = "Name";
            textColumn.Width = 350;
            textColumn.Resizable = DataGridViewTriState.False;
            dgFolderListing.Columns.Add(textColumn);
            textColumn = new DataGridViewTextBoxColumn();
            textColumn.Name = "size";
            textColumn.HeaderText = "Size";
            textColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            dgFolderListing.Columns.Add(textColumn);
            textColumn = new DataGridViewTextBoxColumn();
            textColumn.Name = "modified";
            textColumn.HeaderText = "Last Modification";
            textColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            dgFolderListing.Columns.Add(textColumn);
            textColumn = new DataGridViewTextBoxColumn();
            textColumn.Name = "Type";
            textColumn.Visible = false;
            dgFolderListing.Columns.Add(textColumn);
            radTxtRemoteDevice.Text = this.friendlyName;


            radLblObexPacketSize.Text = "" + radTBPacketSize.Value;
            refreshFolderListingDelegate = new RefreshFolderListingDelegate(this.RefreshFolderListing);
            appendTextBoxLineDelegate = new AppendTextBoxLineDelegate(this.AppendTextBoxLine);
            setMaximumDelegate = new SetMaximumDelegate(this.SetProgressMaximum);
            setProgressDelegate = new SetProgressDelegate(this.SetProgress);
            resetProgressDelegate = new ResetProgressDelegate(this.ResetProgress);
            enableFolderListingDelegate = new EnableFolderListingDelegate(this.EnableFolderListing);
            enableHomeButtonDelegate = new EnableHomeButtonDelegate(this.EnableHomeButton);
            enableAbortButtonDelegate = new EnableAbortButtonDelegate(this.EnableAbortButton);
            enableUpButtonDelegate = new EnableUpButtonDelegate(this.EnableUpButton);
            enableDeleteButtonDelegate = new EnableDeleteButtonDelegate(this.EnableDeleteButton);
            // Registration happens once per form, and every later response is routed to this
            // instance's handler.
            obexHandlerDelegate = new OBEXResponseHandlerDelegate(this.OnOBEXResponseHandler);
            FTPRegisterHandlerOBEXResponse(obexHandlerDelegate);
            settings = new XmlReaderSettings();
            settings.ValidationType = ValidationType.DTD;
            // ProhibitDtd is false so the inline DTD added by RefreshFolderListing is accepted,
            // and a null XmlResolver means no external entity or DTD is fetched.
            settings.ProhibitDtd = false;
            settings.XmlResolver = null;
            // Attaching a handler makes XmlReader report validation errors to it instead of
            // throwing, and the handler ignores them.
            settings.ValidationEventHandler += new ValidationEventHandler(OnValidationError);
        }
        /// <summary>
        /// Asks for confirmation; answering No cancels the close. With a live session it
        /// disconnects and then blocks the UI thread for two seconds before the form closes.
        /// </summary>
        private void FTPClientFrm_FormClosing(object sender, FormClosingEventArgs e)
        {
            DialogResult result = MessageBox.Show("Are you sure?", "Closing FTP Client", MessageBoxButtons.YesNo);
            if (result == DialogResult.No)
            {
                e.Cancel = true;
                return;
            }
            if (obexSession.ConnectionId != 0 && obexSession.ConnectionId != 0xFFFFFFFF /*AABAUL_INVALID */)
            {
                radLblFTPClientStatus.Text = "Disconnecting";
                FTPDisconnect(bdaddr, obexSession.ConnectionId);
                System.Threading.Thread.Sleep(2000);
            }
        }

        /// <summary>
        /// Copies the address and chosen packet size into the session and connects on a background
        /// worker, so the blocking native connect does not freeze the form.
        /// </summary>
        private void radBtnConnect_Click(object sender, EventArgs e)
        {
            obexSession.BDADDR = (byte[])bdaddr.Clone();
            obexSession.MaxObexPacketSize = (ushort)radTBPacketSize.Value;
            AppendTextBoxLine("CONNECT:");
            radBtnConnect.Enabled = false;
            radLblFTPClientStatus.Text = "Connecting";
            // ObexSession is a struct, so the worker receives a boxed copy, and the form's field
            // is only replaced in RunWorkerCompleted.
            bWConnect.RunWorkerAsync(obexSession);
        }
        private void bWConnect_DoWork(object sender, DoWorkEventArgs e)
        {
            ObexSession session = (ObexSession)e.Argument;
            // A wrapper failure of -1 cast to uint becomes 0xFFFFFFFF, the same value used below
            // to mark a failed connect.
            session.ConnectionId = (uint)FTPConnect(session.BDADDR, session.MaxObexPacketSize);
            if (session.ConnectionId > 0 && session.ConnectionId != 0xFFFFFFFF /*AABAUL_INVALID */)
            {
                int status = FTPGetObexSession(bdaddr, ref session);
                // If the session details cannot be read, the new connection is dropped and marked
                // invalid, so RunWorkerCompleted reports an error.
                if(status != 1)
                {
                    FTPDisconnect(session.BDADDR, session.ConnectionId);
                    session.ConnectionId = 0xFFFFFFFF /*AABAUL_INVALID */;
                }
            }
            e.Result = session;
        }
        /// <summary>
        /// Runs on the UI thread. On success it shows the session, adopts the packet size the
        /// session reports, moves to the root folder and requests the first listing; otherwise it
        /// re-enables Connect.
        /// </summary>
        private void bWConnect_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            obexSession = (ObexSession) e.Result;
            if (obexSession.ConnectionId != 0xFFFFFFFF /*AABAUL_INVALID */)
            {
                AppendTextBoxLine("OK: SESSION ID " + obexSession.ConnectionId + " PACKET SIZE " + obexSession.MaxObexPacketSize);
                // The track bar and label show the packet size the session reports rather than the
                // value first chosen.
                radTBPacketSize.Value = obexSession.MaxObexPacketSize;
                radLblObexPacketSize.Text = "" + radTBPacketSize.Value;
                radLblFTPClientStatus.Text = "Connected";
                String sessionText = String.Format("Session ID:  {0}  ", obexSession.ConnectionId);

                radLblFTPClientSession.Text = sessionText;

                //Get Folder listing
                AppendTextBoxLine("SETPATH: ROOT");
                FTPSetPath(bdaddr, obexSession.ConnectionId, 2, null);
                lastOperation = ObexOperation.SetPath;
                // The UI thread blocks four seconds between the SetPath and the Get, so the Get is
                // sent only after that pause.
                System.Threading.Thread.Sleep(4000);
                AppendTextBoxLine("GET: FOLDER LISTING");
                FTPGet(bdaddr, obexSession.ConnectionId, null, "x-obex/folder-listing");
                lastOperation = ObexOperation.Get;
                fileFullPath = ("C:\\Windows\\Temp\\folder.xml");
                dataLength = 0;
                this.offset = 0;
                radBtnDisconnect.Enabled = true;
                radBtnUp.Enabled = true;
                radBtnHome.Enabled = true;
                radBtnDelete.Enabled = true;
                // The packet size cannot change while connected; Disconnect unlocks it again.
                radTBPacketSize.Enabled = false;
            }
            else
            {
                AppendTextBoxLine("ERROR");
                radLblFTPClientStatus.Text = "Disconnected";
                MessageBox.Show("Error trying to connect to FTP Server");
                radBtnConnect.Enabled = true;
            }
        }
        /// <summary>
        /// Only acts when a session id is stored; the controls are reset and ConnectionId is set to
        /// 0, which also stops drag-and-drop.
        /// </summary>
        private void radBtnDisconnect_Click(object sender, EventArgs e)
        {
            if (obexSession.ConnectionId != 0)
            {
                AppendTextBoxLine("DISCONNECT:");
                FTPDisconnect(bdaddr, obexSession.ConnectionId);
                dgFolderListing.Rows.Clear();
                radBtnDisconnect.Enabled = false;
                radBtnUp.Enabled = false;
                radBtnHome.Enabled = false;
                radBtnDelete.Enabled = false;
                radBtnConnect.Enabled = true;
                radLblFTPClientStatus.Text = "Disconnected";
                radLblFTPClientSession.Text = "Session ID:     ";
                radTBPacketSize.Enabled = true;
                
                obexSession.ConnectionId = 0;
            }
        }
        /// <summary>
        /// Moves to the parent folder (SetPath flags 3, no name), blocks five seconds, then
        /// requests the listing. The Home button does the same with flags 2.
        /// </summary>
        private void radBtnUp_Click(object sender, EventArgs e)
        {
            AppendTextBoxLine("SETPATH: BACKWARD"); 
            FTPSetPath(bdaddr, obexSession.ConnectionId, 3, null);
            lastOperation = ObexOperation.SetPath;
            System.Threading.Thread.Sleep(5000);
            AppendTextBoxLine("GET: FOLDER LISTING");
            FTPGet(bdaddr, obexSession.ConnectionId, null, "x-obex/folder-listing");
            fileFullPath = ("C:\\Windows\\Temp\\folder.xml");
            lastOperation = ObexOperation.Get;
            this.dataLength = 0;
            this.offset = 0;
        }
        private void radBtnHome_Click(object sender, EventArgs e)
        {
            AppendTextBoxLine("SETPATH: ROOT");
            FTPSetPath(bdaddr, obexSession.ConnectionId, 2, null);
            lastOperation = ObexOperation.SetPath;
            System.Threading.Thread.Sleep(5000);
            AppendTextBoxLine("GET: FOLDER LISTING");
            FTPGet(bdaddr, obexSession.ConnectionId, null, "x-obex/folder-listing");
            fileFullPath = ("C:\\Windows\\Temp\\folder.xml");
            lastOperation = ObexOperation.Get;
            this.dataLength = 0;
            this.offset = 0;
        }
        /// <summary>
        /// Only sets waitingAbort and unlocks the controls; AbortFTP itself is sent by
        /// ParseObexResponse when the next Continue response arrives.
        /// </summary>
        private void radBtnAbort_Click(object sender, EventArgs e)
        {
            DialogResult result = MessageBox.Show("Do you really want to cancel the current operation?", "Aborting...", MessageBoxButtons.YesNo);
            if (result == DialogResult.Yes)
            {
                waitingAbort = true;
                EnableAbortButton(false);
                EnableUpButton();
                EnableHomeButton();
                EnableDeleteButton();
                EnableFolderListing();
            }
        }
        /// <summary>
        /// Works on exactly one selected row; a folder row is refused. A file is deleted by sending
        /// a Put with its name, no data and lastPacket set.
        /// </summary>
        private void radBtnDelete_Click(object sender, EventArgs e)
        {
            if (dgFolderListing.SelectedRows.Count == 1)
            {
                String filename = (String)(dgFolderListing.SelectedRows[0].Cells[1].Value);
                String type = (String)dgFolderListing.SelectedRows[0].Cells[4].Value;
                if (type.Equals("folder"))
                {
                    MessageBox.Show("Folder deletion not allowed");
                    return;
                }
                String text = String.Format("Do you really want to delete file {0}?", filename);
                DialogResult result = MessageBox.Show(text, "Deleting...", MessageBoxButtons.YesNo);
                if (result == DialogResult.Yes)
                {
                    AppendTextBoxLine("DELETE: " + filename);
                    FTPPut(bdaddr, obexSession.ConnectionId, 0, filename, null, 0, true);
                    lastOperation = ObexOperation.Put;
                }
            }
        }
        /// <summary>
        /// These helpers change controls directly, so ParseObexResponse calls them through Invoke
        /// when off the UI thread.
        /// </summary>
        private void EnableAbortButton(bool enabled)
        {
            this.radBtnAbort.Enabled = enabled;
        }
        private void EnableHomeButton()
        {
            radBtnHome.Enabled = true;
        }
        private void EnableUpButton()
        {
            radBtnUp.Enabled = true;
        }
        private void EnableDeleteButton()
        {
            radBtnDelete.Enabled = true;
        }
        /// <summary>
        /// Validation problems in a listing are ignored, so parsing continues past them.
        /// </summary>
        private void OnValidationError(object sender, ValidationEventArgs e)
        {
            return;
        }
        /// <summary>
        /// Turns listing bytes into grid rows. The received declaration and DOCTYPE are cut off,
        /// the built-in DTD is put in front, and the result is parsed and validated, with one row
        /// per folder or file element.
        /// </summary>
        public void RefreshFolderListing(byte[] listing)
        {
            String xml = Encoding.UTF8.GetString(listing);

            int index1, index2, index3;
            bool dtdOn;
            // index1 is the first '<' (the XML declaration) and index2 the '<' that starts the
            // next part. For "<?xml ...?><!DOCTYPE ...><folder-listing>", index2 moves to
            // <folder-listing>, and everything before it is removed.
            index1 = xml.IndexOf("<");
            index2 = xml.IndexOf("<", index1 + 1);
            dtdOn = xml.Contains("[ <!ATTLIST folder mem-type CDATA #IMPLIED> ]");
            index3 = xml.IndexOf("]", index2);
            // When the listing carries that exact internal subset, the cut runs to the first '<'
            // after its closing ']'.
            if ((dtdOn == true) && (index3 >= 0))
                index2 = xml.IndexOf("<", index3);
            else
                index2 = xml.IndexOf("<", index2 + 1);

            if ((index1 != index2) && (index1 >= 0))
            {
                xml = xml.Remove(index1, index2 - index1);
            }
            byte[] listingBytes = Encoding.UTF8.GetBytes(xml);

            // The DTD is written first and the listing directly after it, and the stream is
            // rewound before reading. The DTD byte count equals its character count because it is
            // pure ASCII.
            MemoryStream  dtdMemStream = new MemoryStream();
            dtdMemStream.Write(Encoding.ASCII.GetBytes(obex_folder_listing_dtd), 0, obex_folder_listing_dtd.Length);
            dtdMemStream.Seek(obex_folder_listing_dtd.Length, SeekOrigin.Begin);
            dtdMemStream.Write(listingBytes, 0, listingBytes.Length);
            dtdMemStream.Seek(0, SeekOrigin.Begin);
            StreamReader streamreader = new StreamReader(dtdMemStream);
            XmlReader reader = XmlReader.Create(streamreader, settings);

            XmlDocument doc = new XmlDocument();
            doc.Load(reader);
            reader.Close();
            dgFolderListing.Rows.Clear();
            // Only folder and file elements become rows. The icon is image 0 for a file and image
            // 1 for a folder; a missing size gives 0 and a missing modified date an empty string.
            foreach (System.Xml.XmlNode childNode in doc.DocumentElement.ChildNodes)
            {
                if (childNode.Name == "folder" || childNode.Name == "file")
                {
                    dgFolderListing.Rows.Add((childNode.Name == "file") ? imageList1.Images[0] : imageList1.Images[1],
                                        childNode.Attributes["name"].Value,
                                        (childNode.Attributes["size"] != null) ? Int32.Parse(childNode.Attributes["size"].Value) : 0,
                                        (childNode.Attributes["modified"] != null) ? parseUTCDate(childNode.Attributes["modified"].Value) : "",
                                        childNode.Name);
                }
            }
            dtdMemStream.Close();
        }
        /// <summary>
        /// Header clicks (row -1) are ignored. A folder row is entered and its listing requested; a
        /// file row starts a download and locks the controls until the final response.
        /// </summary>
        private void dgFolderListing_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex == -1)
            {
                return;
            }
            String filename = (String)(dgFolderListing.Rows[e.RowIndex].Cells[1].Value);
            String type = (String)(dgFolderListing.Rows[e.RowIndex].Cells[4].Value);
            if (type == "folder")
            {
                AppendTextBoxLine("SETPATH: " + filename);
                // SetPath with flags 2 and the folder name, then a 500 ms pause before the listing
                // Get.
                FTPSetPath(bdaddr, obexSession.ConnectionId, 2, filename);
                lastOperation = ObexOperation.SetPath;
                System.Threading.Thread.Sleep(500);
                AppendTextBoxLine("GET: FOLDER LISTING");
                FTPGet(bdaddr, obexSession.ConnectionId, null, "x-obex/folder-listing");
                fileFullPath = ("C:\\Windows\\Temp\\folder.xml");
                lastOperation = ObexOperation.Get;
                this.dataLength = 0;
                this.offset = 0;
            }
            else
            {
                AppendTextBoxLine("GET: " + filename);
                FTPGet(bdaddr, obexSession.ConnectionId, filename, null);
                lastOperation = ObexOperation.Get;
                //Only the name itself: the file is saved in the share folder
                fileFullPath = ("C:\\Program Files\\Welsabex\\BluStack\\share\\" + filename.Substring(filename.LastIndexOfAny(new char[] { '\\', '/' }) + 1));
                radLblFileStatus.Text = "Saving...";
                // The size cell holds an int, or 0 when the listing had no size, and it sets both
                // the progress maximum and dataLength.
                int length = (int)dgFolderListing.Rows[e.RowIndex].Cells[2].Value;
                SetProgressMaximum(length);
                this.dataLength = (UInt32)length;
                this.offset = 0;
                radBtnHome.Enabled = false;
                radBtnUp.Enabled = false;
                radBtnDelete.Enabled = false;
                dgFolderListing.Enabled = false;
                dgFolderListing.Cursor = Cursors.AppStarting;
                EnableAbortButton(true);
            }
        }
        /// <summary>
        /// Only the first dropped file is uploaded. Its first packet carries Name and Length;
        /// ParseObexResponse sends the rest one Continue at a time.
        /// </summary>
        private void dgFolderListing_DragDrop(object sender, DragEventArgs e)
        {
            if (obexSession.ConnectionId != 0 && e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                String[] files = (String[])e.Data.GetData(DataFormats.FileDrop, false);

                FileInfo fileInfo = new FileInfo(files[0]);
                this.dataLength = (UInt32)fileInfo.Length;
                SetProgressMaximum((int)dataLength);

                fileFullPath = fileInfo.FullName;
                FileStream file = new FileStream(fileFullPath, FileMode.Open, FileAccess.Read, FileShare.Read);
                BinaryReader reader = new BinaryReader(file);
                // For a file named a.txt (5 characters) this is 1+2+3+5+2+((6*2)+3)+3 = 31 bytes.
                int headerSize = 1 /* HI */ +
                    2 /* Header LENGTH*/ +
                    3 /* Body HEADER Info*/ +
                    5 /* Connection ID Header (1 hi + 4 value) */ +
                    2
                    + (((fileInfo.Name.Length + 1) * 2) + (1 + 2)) /* Name Header #Bytes */
                    + 3; /* Length HEADER Info */

                ushort packetSize;
                bool lastPacket;

                // A file of 200 bytes with a packet size of 512 fits (231 bytes), so it goes in
                // one final packet and Length is sent as 0. A 1000-byte file does not fit, so 481
                // bytes are sent, offset becomes 481 and Length carries the full 1000.
                if ((long)dataLength + headerSize <= (long)obexSession.MaxObexPacketSize)
                {
                    packetSize =(ushort) dataLength;
                    lastPacket = true;
                    dataLength = 0;
                    offset = 0;
                }
                else
                {
                    packetSize = (ushort)(obexSession.MaxObexPacketSize - headerSize);
                    lastPacket = false;
                    offset = packetSize;


                }

                byte[] data = new byte[packetSize];
                reader.Read(data, 0, packetSize);
                file.Close();
                this.SetProgress(packetSize);
                AppendTextBoxLine("PUT: " + fileInfo.Name);
                this.FTPPut(bdaddr, obexSession.ConnectionId, dataLength, fileInfo.Name, data, packetSize, lastPacket);
                lastOperation = ObexOperation.Put;
                radBtnHome.Enabled = false;
                radBtnUp.Enabled = false;
                radBtnDelete.Enabled = false;
                dgFolderListing.Enabled = false;
                dgFolderListing.Cursor = Cursors.AppStarting;
                EnableAbortButton(true);
            }
        }
        /// <summary>
        /// The copy cursor appears only while connected and when files are dragged over the grid.
        /// </summary>
        private void dgFolderListing_DragEnter(object sender, DragEventArgs e)
        {
            if (obexSession.ConnectionId != 0 && e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effect = DragDropEffects.Copy;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }
        /// <summary>
        /// Reads fixed positions: year 0-3, month 4-5, day 6-7, then after one skipped character
        /// hour 9-10, minute 11-12 and second 13-14. The result is "day/month/year
        /// hour:minute:second"; a shorter string makes Substring throw.
        /// </summary>
        private String parseUTCDate(String date)
        {
            if (date == null)
            {
                return "";
            }

            String year = date.Substring(0, 4);
            String month = date.Substring(4, 2);
            String day = date.Substring(6, 2);
            String hour = date.Substring(9, 2);
            String minute = date.Substring(11, 2);
            String second = date.Substring(13, 2);
            return String.Format("{0}/{1}/{2} {3}:{4}:{5}", day, month, year, hour, minute, second);
        }
        private void EnableFolderListing()
        {
            dgFolderListing.Enabled = true;
            dgFolderListing.Cursor = Cursors.Default;
        }
        /// <summary>
        /// Resets the text to "0/maximum" and sets the bar's upper bound.
        /// </summary>
        private void SetProgressMaximum(int maximum)
        {
            this.radPBFTPStatus.Text = "0/" + maximum;
            this.radPBFTPStatus.Maximum = maximum;
        }
        /// <summary>
        /// The text shows the expected value after this step over the maximum. Any exception from
        /// stepping past the bar's bounds is swallowed, so the text may run ahead of the bar.
        /// </summary>
        private void SetProgress(int step)
        {
            this.radPBFTPStatus.Text = (this.radPBFTPStatus.Value1 + step) + "/" + this.radPBFTPStatus.Maximum;
            this.radPBFTPStatus.Step = step;

            try
            {
                this.radPBFTPStatus.PerformStepValue1();
            }
            catch (Exception)
            {

            }
            
        }
        /// <summary>
        /// Clears the bar and the file status label; called at the end of each transfer and on
        /// abort.
        /// </summary>
        private void ResetProgress()
        {
            this.radPBFTPStatus.Value1 = 0;
            this.radPBFTPStatus.Maximum = 0;
            this.radPBFTPStatus.Step = 0;
            this.radPBFTPStatus.Text = "";
            this.radLblFileStatus.Text = "";
        }
        private void AppendTextBoxLine(String myStr)
        {
            radtxtFTPOperationsLog.AppendText(myStr + Environment.NewLine);
        }
        private void radTBPacketSize_Scroll(object sender, EventArgs e)
        {
            this.radLblObexPacketSize.Text = "" + radTBPacketSize.Value;
        }
    }
}
