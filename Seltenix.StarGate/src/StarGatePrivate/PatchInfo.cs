namespace Seltenix.StarGate.StarGatePrivate
{
    /// <summary>
    /// Provides information related to a patch file.
    /// </summary>
    public class PatchInfo
    {
        /// <summary>
        /// Filepath of the patch.
        /// </summary>
        private string filePath;

        /// <summary>
        /// Filepath of the patch.
        /// </summary>
        public string FilePath
        {
            get
            {
                return filePath;
            }

            set
            {
                filePath = value;
            }
        }
        /// <summary>
        /// Product version used with the product name to identify a
        /// product.
        /// </summary>
        private string productVersion;

        /// <summary>
        /// Product version used with the product name to identify a
        /// product.
        /// </summary>
        public string ProductVersion
        {
            get
            {
                return productVersion;
            }

            set
            {
                productVersion = value;
            }
        }
        /// <summary>
        /// Product name used with the product version to identify a
        /// product.
        /// </summary>
        private string productName;

        /// <summary>
        /// Product name used with the product version to identify a
        /// product.
        /// </summary>
        public string ProductName
        {
            get
            {
                return productName;
            }

            set
            {
                productName = value;
            }
        }

        /// <summary>
        /// Overridden to combine product name followed by the
        /// product version follow by the patch file path to look like:
        /// "ProductName.1.0.0.0./usr/patches/ProductName.1.0.0.0.patch"
        /// </summary>
        /// <returns>Returns a string of the current patch.</returns>
        public override string ToString()
        {
            // A null part concatenates as empty: name "App", version null and path "p.msp" give
            // "App..p.msp". Because versions contain dots themselves, the result cannot be split
            // back into its parts.
            return productName + "." +
                    productVersion + "." +
                    filePath;
        }
    }
}
