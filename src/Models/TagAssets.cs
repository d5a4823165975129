/*
 * Maps tags to images, as deserialized from the embedded tags JSON.
 */
using System.Runtime.Serialization;

namespace fenrarel.Models
{
    public class TagAssets
    {
        /// <summary>
        /// Helper.ResolveTagName splits this on commas and matches each piece as a prefix of a
        /// category term.
        /// </summary>
        [DataMember]
        public string Tag { get; set; }
        [DataMember]
        public string ImageName { get; set; }
        public string TagName { get; set; }
        /// <summary>
        /// This URL is what ResolveTagName returns for a match.
        /// </summary>
        public string HDImage { get; set; }
    }

    public class TagAssestPair
    {
        public TagAssets Pair1 { get; set; }
        public TagAssets Pair2 { get; set; }
    }
}
