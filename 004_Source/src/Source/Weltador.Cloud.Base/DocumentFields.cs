namespace Weltador.Cloud.Base
{
    using System;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Entity for getting document name.
    /// </summary>
    public class DocumentFields
    {
        /// <summary>
        /// Gets or sets the document class.
        /// </summary>
        /// <value>
        /// The document class.
        /// </value>
        public string DocClass { get; set; }

        /// <summary>
        /// Gets or sets the document number.
        /// </summary>
        /// <value>
        /// The document number.
        /// </value>
        public string DocNo { get; set; }

        /// <summary>
        /// Gets or sets the document sheet.
        /// </summary>
        /// <value>
        /// The document sheet.
        /// </value>
        public string DocSheet { get; set; }

        /// <summary>
        /// Gets or sets the document revision.
        /// </summary>
        /// <value>
        /// The document revision.
        /// </value>
        public string DocRev { get; set; }

        /// <summary>
        /// Gets or sets the file number.
        /// </summary>
        /// <value>
        /// The file number.
        /// </value>
        public string FileNo { get; set; }

        /// <summary>
        /// The split text string.
        /// </summary>
        public static string SPLITTEXT = "_TOUCHAPPSSPLITTEXT_";


        /// <summary>
        /// Formats the name.
        /// </summary>
        /// <param name="docClass">The document class.</param>
        /// <param name="docNo">The document number.</param>
        /// <param name="docSheet">The document sheet.</param>
        /// <param name="docRev">The document revision.</param>
        /// <param name="fileExt">The file extension.</param>
        /// <returns>
        /// Formats the name.
        /// </returns>
        public static string formatDocumentName(string docClass, string docNo, string docSheet, string docRev, string fileExt)
        {
            // The file number part is always written as 1.
            int def = 1;
            // Example: ("A", "100", "2", "B", "pdf") gives
            // "A_TOUCHAPPSSPLITTEXT_100_TOUCHAPPSSPLITTEXT_2_TOUCHAPPSSPLITTEXT_B_TOUCHAPPSSPLITTEXT_1.pdf",
            // which parseDocumentName splits back into five fields.
            return String.Format("{0}{6}{1}{6}{2}{6}{3}{6}{4}.{5}", docClass, docNo, docSheet, docRev, def, fileExt, SPLITTEXT);
        }

        /// <summary>
        /// Parses the name.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns>Parses the name.</returns>
        public static DocumentFields parseDocumentName(string fileName)
        {
            DocumentFields newObject = new DocumentFields();


            // Fields are taken by position. A name with fewer than five parts throws
            // IndexOutOfRangeException, and a name with no "." makes Substring throw
            // ArgumentOutOfRangeException.
            if (fileName.Contains(SPLITTEXT))
            {
                // The extension is cut at the last "." before splitting, so FileNo comes back as
                // "1", not "1.pdf".
                fileName = fileName.Substring(0, fileName.LastIndexOf("."));
                String[] docParams = fileName.Split(new string[] { SPLITTEXT }, StringSplitOptions.None);
                newObject.DocClass = docParams[0];
                newObject.DocNo = docParams[1];
                newObject.DocSheet = docParams[2];
                newObject.DocRev = docParams[3];
                newObject.FileNo = docParams[4];
            }
            else
            {
                // In the hyphen form, "ABC-100-2-B.1-3.pdf" yields class "ABC", number "100",
                // sheet "2", revision "B.1" and file number "3". The pattern is unanchored, and
                // when it does not match, every field becomes an empty string.
                string processString = @"([A-Za-z0-9-_]+)-([A-Za-z0-9]+)-([0-9]+)-([A-Za-z0-9.]+)-([0-9]+)";
                Match m = Regex.Match(fileName.Substring(0, fileName.LastIndexOf(".")), processString);
                newObject.DocClass = m.Groups[1].ToString();
                newObject.DocNo = m.Groups[2].ToString();
                newObject.DocSheet = m.Groups[3].ToString();
                newObject.DocRev = m.Groups[4].ToString();
                newObject.FileNo = m.Groups[5].ToString();
            }


            return newObject;
        }
    }
}
