/*
 * Holds the file id and validation token for a file request. The constructor applies the defaults:
 * file 0x02 with an empty token.
 */
namespace QUALARA.Configuration.App.Sections.ZVT
{
    public class ReadFileConfiguration : IConfigurationSection
    {
        public ReadFileConfiguration()
        {
            SetDefault();
        }

        /// <summary>
        /// Id of the file to request
        /// </summary>
        public byte FileId { get; set; }

        /// <summary>
        /// Validation token
        /// </summary>
        public string ValidationToken { get; set; }

        public void SetDefault()
        {
            FileId = 0x02;
            ValidationToken = "";
        }

        /// <summary>
        /// Copies both values. Passing null for copy throws a NullReferenceException on the first
        /// read.
        /// </summary>
        public void Set(ReadFileConfiguration copy)
        {
            FileId = copy.FileId;
            ValidationToken = copy.ValidationToken;
        }
    }
}
