/*
 * Builds embedded-resource image sources by joining a dotted resource prefix with an image name.
 */
using fenrarel.Helper;
using Xamarin.Forms;

namespace fenrarel.Models
{
    public class AssetsHelper
    {
        /// <summary>
        /// Concatenates without adding a separator, so a custom basePath must end with a dot, as
        /// the default one does.
        /// </summary>
        public static ImageSource GetFullyQualifiedImagePath(string imageName, string basePath = null)
        {
            if (basePath == null)
                return ImageSource.FromResource(BaseImagePath + imageName);

            return ImageSource.FromResource(basePath + imageName);
        }

        public static string BaseImagePath = "fenrarel.Assets.Tags.";
        public static string BaseTagsDataPath = "";


    }
}
