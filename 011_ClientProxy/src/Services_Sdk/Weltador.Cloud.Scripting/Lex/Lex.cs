namespace Weltador.Cloud.Scripting
{
	/// <summary>
	/// Tokens are ints. Single-character tokens use their character code, such as '{', and '\0'
	/// marks end of input.
	/// </summary>
	public interface ILex
	{
		int GetNextToken();
		string GetSnippet(int snippetSize);

      /// <summary>
      /// This property can only be assumed to contain valid values at end of reading from stream.(not before)
      /// Use null as default
      /// </summary>
      string CustomerUplinkVersion { get; set;}
		bool UseDataRowTerminator{get;}

		/// <summary>
		/// Text of the last token read. String literals keep their surrounding quotes.
		/// </summary>
		string Value{get;}
	}
}
