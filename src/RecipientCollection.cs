/*
 * Keeps a typed list of Recipient objects and turns it into the unmanaged array of recipient
 * structures that MAPI calls take. The Add overloads wrap their arguments in a Recipient.
 * GetInteropRepresentation then copies the current entries into memory owned by an
 * InteropRecipientCollection. Its Handle is passed on, and the collection must be disposed after
 * the call to free that memory.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.Windows.Forms;

namespace SYTAREX.Services
{
	public class RecipientCollection : CollectionBase
	{
		public Recipient this[int index] 
		{			
			get 
			{
				return (Recipient)List[index];
			}
		}

		public void Add(Recipient value) 
		{
			List.Add(value);
		}

		public void Add(string address) 
		{
			Add(new Recipient(address));
		}

        public void Add(string address, string displayName)
        {
            Add(new Recipient(address, displayName));
        }

        public void Add(string address, MapiMailMessage.RecipientType recipientType)
        {
            Add(new Recipient(address, recipientType));
        }

        public void Add(string address, string displayName, MapiMailMessage.RecipientType recipientType)
        {
            Add(new Recipient(address, displayName, recipientType));
        }

        internal InteropRecipientCollection GetInteropRepresentation()
        {
            return new InteropRecipientCollection(this);
        }

		/// <summary>
		/// A snapshot taken at construction: recipients added later are not in the block.
		/// </summary>
		internal struct InteropRecipientCollection : IDisposable
		{
			private int _count;
			private IntPtr _handle;

			public InteropRecipientCollection(RecipientCollection outer) 
			{
				_count = outer.Count;

				// An empty list allocates nothing and yields a zero handle, and Dispose then does
				// nothing.
				if(_count == 0) 
				{
					_handle = IntPtr.Zero;
					return;
				}

				int structSize = Marshal.SizeOf(typeof(MapiMailMessage.MAPIHelperInterop.MapiRecipDesc));
				// One contiguous block laid out in list order; for example, three recipients take
				// three times the structure size.
				_handle = Marshal.AllocHGlobal(_count * structSize);

				long ptr = (long)_handle;
				foreach(Recipient recipient in outer) 
				{
					MapiMailMessage.MAPIHelperInterop.MapiRecipDesc interopRecip = recipient.GetInteropRepresentation();
					// false because the fresh block holds no earlier structure whose strings would
					// need freeing.
					Marshal.StructureToPtr(interopRecip, (IntPtr)ptr, false);
					ptr += structSize;
				}
			}

			public IntPtr Handle 
			{
				get { return _handle; }
			}

			#region IDisposable Members

			public void Dispose() 
			{
				if(_handle != IntPtr.Zero) 
				{
					Type structType = typeof(MapiMailMessage.MAPIHelperInterop.MapiRecipDesc);
					int structSize = Marshal.SizeOf(structType);
					long ptr = (long)_handle;

					for(int i=0; i<_count;i++) 
					{
						// Frees the unmanaged strings each structure holds before the block itself
						// is released.
						Marshal.DestroyStructure((IntPtr)ptr, structType);
						ptr += structSize;
					}

					Marshal.FreeHGlobal(_handle);
					// Resetting the fields makes a second Dispose on this same value do nothing.
					_handle = IntPtr.Zero;
					_count = 0;
				}
			}
			#endregion
		}
    }
}
