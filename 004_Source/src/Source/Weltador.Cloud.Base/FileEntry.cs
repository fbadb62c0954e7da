namespace Weltador.Cloud.Base
{
    using System;

    /// <summary>
    /// Entity for the file entry.
    /// Implimented with IComparable to fascilitate File Entry based sorting.
    /// </summary>
    public class FileEntry : IComparable
    {
        /// <summary>
        /// Gets or sets the file URI for the file.
        /// </summary>
        /// <value>
        /// The file URI.
        /// </value>
        public Uri FileUri { get; set; }

        /// <summary>
        /// Gets or sets the name of the application.
        /// </summary>
        /// <value>
        /// The name of the application.
        /// </value>
        public string AppName { get; set; }

        /// <summary>
        /// Gets or sets the name of the file.
        /// </summary>
        /// <value>
        /// The name of the file.
        /// </value>
        public string FileName { get; set; }

        /// <summary>
        /// Gets or sets the version of the file.
        /// </summary>
        /// <value>
        /// File Version.
        /// </value>
        public string FileVersion { get; set; }

        /// <summary>
        /// Gets or sets the assembly version.
        /// </summary>
        /// <value>
        /// The assembly version.
        /// </value>
        public string AssemblyVersion { get; set; }

        /// <summary>
        /// Gets or sets the name of the assembly.
        /// </summary>
        /// <value>
        /// The name of the assembly.
        /// </value>
        public string AssemblyName { get; set; }

        /// <summary>
        /// Gets or sets the version of the application.
        /// </summary>
        /// <value>
        /// The version of the application.
        /// </value>
        public string AppVersion { get; set; }

        /// <summary>
        /// Gets or sets the culture.
        /// </summary>
        /// <value>
        /// The culture.
        /// </value>
        public string Culture { get; set; }

        /// <summary>
        /// Gets or sets the upload time.
        /// </summary>
        /// <value>
        /// The upload time.
        /// </value>
        public string UploadTime { get; set; }

        /// <summary>
        /// Gets or sets the uploaded by.
        /// </summary>
        /// <value>
        /// The uploaded by.
        /// </value>
        public string UploadedBy { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the vendor.
        /// </summary>
        /// <value>
        /// The vendor.
        /// </value>
        public string Vendor { get; set; }

        /// <summary>
        /// Gets or sets the visibility.
        /// </summary>
        /// <value>
        /// The visibility.
        /// </value>
        public string Visibility { get; set; }

        /// <summary>
        /// Gets or sets the command.
        /// </summary>
        /// <value>
        /// The command.
        /// </value>
        public string Command { get; set; }

        /// <summary>
        /// Gets or sets the command2.
        /// </summary>
        /// <value>
        /// The command2.
        /// </value>
        public string Command2 { get; set; }

        /// <summary>
        /// Whether able to compare the Object with another Object
        /// </summary>
        /// <returns>Return -1 if the variables are null or return the remainder of each variables comparison</returns>
        public int CompareTo(object obj)
        {
            // The cast happens before the null test, so f is null when obj is null.
            FileEntry f = obj as FileEntry;

            // A null argument sorts this entry first.
            if (obj == null)
            {
                return -1;
            }

            // A null AppName sorts before any named entry and equals another null one.
            if (AppName == null)
            {
                if (f.AppName != null)
                    return -1;
                else
                    return 0;
            }
       
            // This is a culture-sensitive text comparison. A named entry sorts after one whose
            // AppName is null.
            int res = AppName.CompareTo(f.AppName);

            // Without an AppVersion on this entry only names decide, even when they are equal.
            if(AppVersion == null )
                return res;

            if (res != 0)
                return res;
       
            // Versions compare as text, not numerically, so "10.0" sorts before "9.0". A
            // same-named entry whose AppVersion is null sorts before this one.
            return AppVersion.CompareTo(f.AppVersion);
        }
    }
}
