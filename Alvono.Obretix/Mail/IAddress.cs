namespace Alvono.Obretix.Mail
{
    /// <summary>
    /// Summary description for IAddress.
    /// </summary>
	public interface IAddress
	{
		/// <summary>
		/// Decode reads an address from text, and Encode writes it back out as text.
		/// </summary>
		void Decode(string Input);

        string Encode();

		AddressList GetRecipients();
	}
}
