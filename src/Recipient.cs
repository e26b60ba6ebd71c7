/*
 * Holds one mail recipient and converts it to the structure that the MAPI interop layer passes to
 * the mail client; RecipientCollection calls GetInteropRepresentation for each entry when it
 * builds its unmanaged array.
 */
namespace SYTAREX.Services
{
	public class Recipient
	{
		public string Address;
        public string DisplayName;
        /// <summary>
        /// Recipients are To unless a constructor sets another type.
        /// </summary>
        public MapiMailMessage.RecipientType RecipientType = MapiMailMessage.RecipientType.To;

        public Recipient(string address)
        {
            Address = address;
        }
        public Recipient(string address, string displayName)
        {
            Address = address;
            DisplayName = displayName;
        }
        public Recipient(string address, MapiMailMessage.RecipientType recipientType)
        {
            Address = address;
            RecipientType = recipientType;
        }
        public Recipient(string address, string displayName, MapiMailMessage.RecipientType recipientType)
        {
            Address = address;
            DisplayName = displayName;
            RecipientType = recipientType;
        }

		/// <summary>
		/// With no display name, the address goes into Name and Address stays unset; with one, Name
		/// holds the display name and Address holds the address.
		/// </summary>
		internal MapiMailMessage.MAPIHelperInterop.MapiRecipDesc GetInteropRepresentation() 
		{
			MapiMailMessage.MAPIHelperInterop.MapiRecipDesc desc = new MapiMailMessage.MAPIHelperInterop.MapiRecipDesc();
			if(DisplayName == null) 
			{				
				desc.Name = Address;
			}
			else 
			{				
				desc.Name = DisplayName;
				desc.Address = Address;
			}
			// The enum value is passed through as the numeric recipient class.
			desc.RecipientClass = (int)RecipientType;
			return desc;
		}
	}
}
