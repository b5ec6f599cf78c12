namespace Elrora.Shared
{
	/// <summary>
	/// Callback signature for ExceptionManager.NeedAdditionalInfo.
	/// </summary>
	public delegate void AdditionalInfoEventHandler(object sender, AdditionalInfoEventArgs e);
}
