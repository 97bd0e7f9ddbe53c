/*
 * Defines a callback type that passes only the sender, with no event arguments.
 */
namespace JalteVex.Collections
{
	/// <summary>
	/// Any method that takes one object and returns void fits this delegate.
	/// </summary>
	public delegate void CollectionEvent(object sender);
}
