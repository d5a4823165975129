/*
 * Calls SetupTrendingCuisinesImages directly, with no app launched. It checks that each label
 * keeps its raw term as TagName and gets an image path, which for one label is the default
 * thumbnail.
 */
using System.Collections.Generic;
using System.Linq;
using fenrarel.Models;
using Xunit;

namespace fenrarel.Tests
{
    public class HelperTests
    {
        [Fact]
        public void TrendingCuisineImagesComeFromTheFirstTagEntryWhosePrefixStartsTheLabel()
        {
            var labels = new[] { " Cakes ", "BREAKFAST Specials", "Drinks" }.Select(l => new Category { term = l }).ToList();

            var tags = Helper.Helper.SetupTrendingCuisinesImages(labels);

            // TagName keeps the term exactly, padding included, while the image match for " Cakes
            // " still finds the dessert picture.
            Assert.Equal(labels.Select(l => l.term), tags.Select(t => t.TagName));
            Assert.Equal(new[]
            {
                "resource://fenrarel.Assets.Tags.dessert.png",
                "resource://fenrarel.Assets.Tags.breakfast.png",
                "https://drive.google.com/thumbnail?id=DEFAULT_TAG_IMAGE_ID"
            }, tags.Select(t => t.ImagePath));
        }
    }
}
