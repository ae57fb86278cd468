/*
 * Sends mail through the Simple MAPI MAPISendMail call. Callers queue attachments with
 * AddAttachment, then call SendEmail, which builds a MapiMessage, copies the queued file paths and
 * names into one unmanaged array of MapiFileDesc records, makes the native call, and frees that
 * array in a finally block. The two lists and the last message are the state these methods share.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;

namespace FindIt.Results
{
	/// <summary>
	/// Summary description for SendEmail.
	/// </summary>
	public class SendEmailHelper
	{
		/// <summary>
		/// Sequential layout keeps the field order that the native MapiMessage structure expects;
		/// being a class, it is passed to the native call as a pointer.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		internal class MapiMessage 
		{
			public int reserved = 0;
			public string subject = null;
			public string noteText = null;
			public string messageType = null;
			public string dateReceived = null; 
			public string conversationID = null; 
			public int flags = 0;
			public IntPtr originator = IntPtr.Zero; 
			public int recipCount = 0; 
			public IntPtr recips = IntPtr.Zero; 
			public int fileCount = 0; 
			public IntPtr files = IntPtr.Zero; 
		}
		[StructLayout(LayoutKind.Sequential)]
		internal class MapiFileDesc
		{
			public int reserved = 0; 
			public int flags = 0; 
			public int position = 0; 
			public string path = null; 
			public string name = null; 
			public IntPtr type = IntPtr.Zero; 
		} 
		
		/// <summary>
		/// A zero session handle and zero window handle are passed by SendEmail, so no existing
		/// session or parent window is given.
		/// </summary>
		[DllImport("MAPI32.DLL")]
		private static extern int MAPISendMail(IntPtr sess, IntPtr hwnd, MapiMessage message, int flg, int rsv);

		/// <summary>
		/// Values of the Simple MAPI flags; equal values such as MAPI_LOGON_UI and
		/// MAPI_LOGOFF_SHARED belong to different flag groups.
		/// </summary>
		public const int MAPI_LOGON_UI = 0x00000001; 
		public const int MAPI_NEW_SESSION = 0x00000002; 
		public const int MAPI_FORCE_DOWNLOAD = 0x00001000; 
		public const int MAPI_LOGOFF_SHARED = 0x00000001;
		public const int MAPI_LOGOFF_UI = 0x00000002;
		public const int MAPI_DIALOG = 0x00000008; 
		public const int MAPI_UNREAD_ONLY = 0x00000020;
		public const int MAPI_GUARANTEE_FIFO = 0x00000100;
		public const int MAPI_ENVELOPE_ONLY = 0x00000040; 
		public const int MAPI_PEEK = 0x00000080;
		public const int MAPI_BODY_AS_FILE = 0x00000200;
		public const int MAPI_SUPPRESS_ATTACH = 0x00000800;
		public const int MAPI_AB_NOMODIFY = 0x00000400; 

		public const int MAPI_OLE = 0x00000001;
		public const int MAPI_OLE_STATIC = 0x00000002;
    
		public const int MAPI_UNREAD = 0x00000001; 
		public const int MAPI_RECEIPT_REQUESTED = 0x00000002;
		public const int MAPI_SENT = 0x00000004;

		/// <summary>
		/// Recipient class values for a MAPI recipient record.
		/// </summary>
		private const int MapiORIG = 0; 
		private const int MapiTO = 1; 
		private const int MapiCC = 2; 
		private const int MapiBCC = 3;

		/// <summary>
		/// Paths and display names are kept in two lists matched by index, which AddAttachment
		/// keeps the same length.
		/// </summary>
		private ArrayList _attachments = new ArrayList();
		private ArrayList _filenames = new ArrayList();
		private MapiMessage _lastMsg = null;

		private int _error = 0;

		public SendEmailHelper()
		{
		}

		public void AddAttachment( string filePath, string fileName )
		{
			_attachments.Add( filePath );
			_filenames.Add( fileName );
		}

		public ArrayList GetAttachments()
		{
			return _attachments;
		}

		/// <summary>
		/// MAPI_DIALOG opens the mail client's compose window. The native result is kept in _error
		/// and returned: 0 when the message went to the mail client.
		/// Reset clears only the message, so the attachment lists carry over to the next call.
		/// </summary>
		public int SendEmail( string subject, string body )
		{
			_lastMsg = new MapiMessage();

			_lastMsg.subject = subject;
			_lastMsg.noteText = body;
			// This native block must stay valid until MAPISendMail returns; Dealloc frees it
			// afterwards, also when the call throws.
			_lastMsg.files = AllocAttachs(out _lastMsg.fileCount);
			try
			{
				_error = MAPISendMail(IntPtr.Zero, IntPtr.Zero, _lastMsg, MAPI_DIALOG, 0);
			}
			finally
			{
				Dealloc();
				Reset();
			}
			return _error;
		} 

		private IntPtr AllocAttachs(out int fileCount)
		{
			fileCount = 0; 

			if (this._attachments == null) 
				return IntPtr.Zero;

			// With no attachments or more than 100, no block is built and fileCount stays 0, so
			// the message is sent with no files.
			if ((_attachments.Count <= 0)||(_attachments.Count > 100)) 
				return IntPtr.Zero; 

			int size = Marshal.SizeOf( typeof(MapiFileDesc) );
			// One contiguous block holds every record: with 3 attachments and record size s, it is
			// 3*s bytes, with records at offsets 0, s and 2*s.
			IntPtr attachPtr = Marshal.AllocHGlobal( _attachments.Count * size );

			MapiFileDesc fileDesc = new MapiFileDesc();
			// A position of -1 tells MAPI not to place the attachment at a point in the body text.
			fileDesc.position = -1;
			long ptr = (long)attachPtr;
        
			for (int i = 0; i < _attachments.Count; i++) 
			{
				fileDesc.name = _filenames[i] as string;
				fileDesc.path = _attachments[i] as string;
				// False because the fresh memory holds no earlier structure to free.
				Marshal.StructureToPtr( fileDesc, (IntPtr)ptr, false );
				ptr += size;
			}
			fileCount = _attachments.Count; 
			return attachPtr;
		}
    
		private void Dealloc()
		{ 
			// Each record owns unmanaged copies of its strings, so each is destroyed before the
			// block itself is freed.
			if (_lastMsg.files != IntPtr.Zero) 
			{
				int size = Marshal.SizeOf( typeof(MapiFileDesc) );
				long ptr = (long)_lastMsg.files;
				for (int i = 0; i < _lastMsg.fileCount; i++) 
				{
					Marshal.DestroyStructure( (IntPtr)ptr, typeof(MapiFileDesc) ); 
					ptr += size;
				}
				Marshal.FreeHGlobal(_lastMsg.files);
			} 
		}
    
		public void Reset() 
		{
			_lastMsg = null; 
		} 
	}
}
