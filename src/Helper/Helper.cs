/*
 * Keeps app-wide state in static members and saves it as JSON files in the application-data
 * folder: rate-prompt counters in rateme.json, the favourites list in myfavourites.json, and
 * notification topic subscriptions. ConfigAppRating loads or creates the counters once per launch,
 * increments them and calls DecideRatingUIAsync, which may open ShowRatingUI; UpdateAppRating
 * rewrites the file after each change. Favourites are loaded into MyFavourites, queried by
 * CheckFavourite and changed by ToggleFavourite, and each change rewrites the whole file. Tag
 * images come from an embedded JSON resource that is loaded lazily and matched by prefix; Shuffle
 * and SearchQuotes stand alone.
 */
using fenrarel.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace fenrarel.Helper
{
    public static class Helper
    {
        /// <summary>
        /// The rating and favourites files share this application-data folder, which is resolved
        /// once when the class is first used.
        /// </summary>
        private static string specialFilePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);

        public const string TestNativeAdUnitID = "ca-app-pub-3940256099942544/2247696110";
        public const string ProdNativeAdUnitID = "YOUR_PROD_NATIVE_AD_UNIT_ID";

        /// <summary>
        /// This is the shared rating state. It stays null until ConfigAppRating runs, and the other
        /// rating methods dereference it, so ConfigAppRating must be called first.
        /// </summary>
        public static AppRating MyAppRating { get; set; } = null;

        public static async Task ConfigAppRating()
        {
            if (MyAppRating == null)
                MyAppRating = new AppRating();
            string fileName = "rateme.json";

            string appFile = Path.Combine(specialFilePath, fileName);
            // On the first run, defaults are written to disk before the counters are incremented
            // below.
            if (!File.Exists(appFile))
            {
                MyAppRating.TotalOpen = 1;
                MyAppRating.CurrentOpenCount = 1;
                MyAppRating.LastRatingDate = DateTime.Now;
                MyAppRating.LastAttemptPassed = false;
                MyAppRating.NoOfTimesReviewed = 0;
                MyAppRating.ReminderInterval = 10;
                MyAppRating.TempOpenCount = 1;

                var modal1 = JsonConvert.SerializeObject(MyAppRating);
                File.WriteAllText(appFile, modal1);
            }
            else
            {
                using (var reader = File.OpenText(appFile))
                {
                    var fileText = await reader.ReadToEndAsync();


                    // Contents of five characters or fewer count as empty and leave the in-memory
                    // object unchanged.
                    if (fileText.Length > 5)
                    {
                        MyAppRating = JsonConvert.DeserializeObject<AppRating>(fileText);
                    }
                }
            }

            // Trace: the first launch writes TotalOpen 1 and CurrentOpenCount 1, and these lines
            // then make them 2 and save. Launch n reaches CurrentOpenCount n+1, so with
            // ReminderInterval 10 the prompt first appears on launch 9.
            MyAppRating.TotalOpen = MyAppRating.TotalOpen + 1;
            MyAppRating.CurrentOpenCount = MyAppRating.CurrentOpenCount + 1;
            MyAppRating.TempOpenCount = 1;
            UpdateAppRating();

            //Check to show rate us port up
            await DecideRatingUIAsync();
        }

        public static async Task DecideRatingUIAsync()
        {
            // After the prompt, the counter restarts at 1 and is saved before the dialog opens, so
            // the next prompt needs nine more increments.
            if (MyAppRating.CurrentOpenCount >= MyAppRating.ReminderInterval)
            {
                MyAppRating.CurrentOpenCount = 1;
                MyAppRating.TempOpenCount = 1;
                MyAppRating.LastAttemptPassed = false;
                UpdateAppRating();

                await ShowRatingUI(false);
            }
        }

        public static async Task ShowLikeUsUI()
        {
            // This counts calls within one launch. ConfigAppRating resets it to 1, so the sheet
            // first appears on the sixth call, and after the reset to 0 it appears on every
            // seventh call. The count is not written to disk here.
            MyAppRating.TempOpenCount = MyAppRating.TempOpenCount + 1;

            if (MyAppRating.TempOpenCount == 7)
            {
                await ShowRatingUI(true);
                MyAppRating.TempOpenCount = 0;
            }
        }

        public static async Task ShowRatingUI(bool ShowLikeUs)
        {
            if (ShowLikeUs)
            {
                string fb = "👍🏻 Like us in facebook";
                string insta = "♥ Like us in instagram";
                string playstore = "📝 Review us in Google play";

                string action = await Application.Current.MainPage.DisplayActionSheet("Enjoying brinera share the ❣️ by clicking below", null, null,
                fb, insta, playstore);
                // The case labels must match the button texts above exactly. A dismissed sheet
                // matches no case, and nothing opens.
                switch (action)
                {
                    case "👍🏻 Like us in facebook":
                        await Launcher.OpenAsync(new Uri("fb://page/100000000000000/"));
                        break;
                    case "♥ Like us in instagram":
                        await Launcher.OpenAsync(new Uri("instagram://user?username=recipe_blog_example"));
                        break;
                    case "📝 Review us in Google play":
                        await Launcher.OpenAsync(new Uri("market://details?id=com.example.recipeblog"));
                        break;
                }
            }
            else
            {
                var answer = await Application.Current.MainPage.DisplayAlert("Rate brinera!",
                                                          "Your feedback is important to us please provide your comments and suggestions",
                                                          "☺️ Go to Play store",
                                                          "😒 Later please");

                if (answer)
                {
                    await Launcher.OpenAsync(new Uri("market://details?id=com.example.recipeblog"));
                }

                // The state is saved whether or not the user accepted.
                UpdateAppRating();
            }
        }

        /// <summary>
        /// Overwrites rateme.json with the current MyAppRating and returns that same instance.
        /// </summary>
        public static AppRating UpdateAppRating()
        {
            string fileName = "rateme.json";

            string appFile = Path.Combine(specialFilePath, fileName);
            var modal1 = JsonConvert.SerializeObject(MyAppRating);
            File.WriteAllText(appFile, modal1);

            return MyAppRating;
        }

        public static List<FavouriteModal> MyFavourites { get; set; }
        /// <summary>
        /// Loads favourites synchronously. On first use it creates the file as an empty JSON array.
        /// Otherwise it replaces MyFavourites only when the file holds more than five characters,
        /// so a stored "[]" keeps the existing list.
        /// </summary>
        public static void LoadFavouriteSync()
        {
            if (MyFavourites == null)
            {
                MyFavourites = new List<FavouriteModal>();
            }

            string fileName = "myfavourites.json";

            string appFile = Path.Combine(specialFilePath, fileName);
            if (!File.Exists(appFile))
            {
                File.WriteAllText(appFile, "[]");
            }
            else
            {
                var fileText = File.ReadAllText(appFile);


                if (fileText.Length > 5)
                {
                    MyFavourites = JsonConvert.DeserializeObject<List<FavouriteModal>>(fileText);
                }
            }
        }

        /// <summary>
        /// Does the same load with an asynchronous read. As an async void method it cannot be
        /// awaited, and its exceptions do not reach the caller.
        /// </summary>
        public static async void LoadFavourite()
        {
            if (MyFavourites == null)
            {
                MyFavourites = new List<FavouriteModal>();
            }

            string fileName = "myfavourites.json";

            string appFile = Path.Combine(specialFilePath, fileName);
            if (!File.Exists(appFile))
            {
                File.WriteAllText(appFile, "[]");
            }
            else
            {
                using (var reader = File.OpenText(appFile))
                {
                    var fileText = await reader.ReadToEndAsync();


                    if (fileText.Length > 5)
                    {
                        MyFavourites = JsonConvert.DeserializeObject<List<FavouriteModal>>(fileText);
                    }
                }

                // A list whose first element was deserialized as null resets MyFavourites to null.
                if (MyFavourites.Count > 0)
                {
                    if (MyFavourites[0] == null)
                    {
                        MyFavourites = null;
                    }
                }
            }


        }

        /// <summary>
        /// Matches on Url, ignoring case through ToLower. Null entries are skipped, and a null list
        /// gives false.
        /// </summary>
        public static bool CheckFavourite(string url)
        {
            if (MyFavourites == null)
            {
                LoadFavourite();
            }

            var isFavExists = MyFavourites?.Find(o => { return o?.Url.ToLower() == url.ToLower(); });
            if (isFavExists != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Adds or removes by Url ignoring case, then rewrites the file; false when that failed.
        /// </summary>
        public static bool ToggleFavourite(FavouriteModal favourite, bool addNew)
        {
            string fileName = "myfavourites.json";

            string appFile = System.IO.Path.Combine(specialFilePath, fileName);
            try
            {
                if (addNew)
                {
                    MyFavourites.Add(favourite);
                }
                else
                {
                    // Removal rebuilds the list without every entry whose Url matches, so all
                    // duplicates are removed together.
                    MyFavourites = MyFavourites.FindAll(o => { return o.Url.ToLower() != favourite.Url.ToLower(); });
                }

                var fileText = JsonConvert.SerializeObject(MyFavourites);
                System.IO.File.WriteAllText(appFile, fileText);
            }
            catch
            {
                return false;
            }


            return true;
        }

        /// <summary>
        /// Topic subscriptions are stored in their own JSON file in the application-data folder.
        /// </summary>
        static string SubscriptionFilePath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "google_notification_subid.json");
        /// <summary>
        /// Returns the stored topics. On first use it writes an object with an empty Topic list and
        /// returns it as read back from that JSON. A file of five characters or fewer yields a new
        /// object whose Topic is null.
        /// </summary>
        public static GoogleFirebaseSubscription CheckNotificationSubscriptionTopics()
        {
            string fileText = "";
            GoogleFirebaseSubscription googleFirebaseSubscription = new GoogleFirebaseSubscription();
            if (!System.IO.File.Exists(SubscriptionFilePath))
            {
                fileText = JsonConvert.SerializeObject(new GoogleFirebaseSubscription() { Topic = new List<GoogleFirebaseSubscriptionTopic>() });
                System.IO.File.WriteAllText(SubscriptionFilePath, fileText);
                googleFirebaseSubscription = JsonConvert.DeserializeObject<GoogleFirebaseSubscription>(fileText);
            }
            else
            {
                fileText = System.IO.File.ReadAllText(SubscriptionFilePath);
                if (fileText.Length > 5)
                {
                    googleFirebaseSubscription = JsonConvert.DeserializeObject<GoogleFirebaseSubscription>(fileText);
                }
            }

            return googleFirebaseSubscription;
        }

        /// <summary>
        /// Writes the given JSON and returns the state as re-read from disk.
        /// </summary>
        static GoogleFirebaseSubscription SaveFirebaseSubscriptionTopics(string subscriptionJson)
        {
            System.IO.File.WriteAllText(SubscriptionFilePath, subscriptionJson);
            return CheckNotificationSubscriptionTopics();
        }

        /// <summary>
        /// Adds the topic unless one with the same Name (case-sensitive) already exists, and saves
        /// only when something was added. New entries get an empty ID. Both branches return true,
        /// including when the topic was already present.
        /// </summary>
        public static bool UpdateNotificationSubscriptionTopics(string topic)
        {
            var googleFirebaseSubscription = CheckNotificationSubscriptionTopics();
            bool isUpdated = false;
            if (googleFirebaseSubscription.Topic == null)
            {
                googleFirebaseSubscription.Topic = new List<GoogleFirebaseSubscriptionTopic>(){
                    new GoogleFirebaseSubscriptionTopic(){
                        ID = "",
                        Name = topic
                    }
                };
                SaveFirebaseSubscriptionTopics(JsonConvert.SerializeObject(googleFirebaseSubscription));
                isUpdated = true;
            }
            else if (googleFirebaseSubscription.Topic.Count >= 0)
            {
                var subscribedTopics = googleFirebaseSubscription.Topic.FindAll(t => t.Name == topic);
                if (subscribedTopics.Count == 0)
                {
                    googleFirebaseSubscription.Topic.Add(new GoogleFirebaseSubscriptionTopic { ID = "", Name = topic });
                    SaveFirebaseSubscriptionTopics(JsonConvert.SerializeObject(googleFirebaseSubscription));
                }
                isUpdated = true;
            }
            return isUpdated;
        }

        public static List<TagAssets> TagsData { get; set; }
        /// <summary>
        /// Reads the embedded tags JSON from the assembly that contains MainPage. The resource name
        /// must match the embedded file's manifest name, and the deserialized list replaces
        /// TagsData.
        /// </summary>
        private static void LoadTagsData()
        {
            var assembly = typeof(MainPage).GetTypeInfo().Assembly;
            Stream stream = assembly.GetManifestResourceStream("fenrarel.Assets.Tags.tagsData.json");
            var text = "";
            using (var reader = new System.IO.StreamReader(stream))
            {
                text = reader.ReadToEnd();
            }

            if (TagsData == null)
            {
                TagsData = new List<TagAssets>();
            }
            TagsData = JsonConvert.DeserializeObject<List<TagAssets>>(text);
        }
        /// <summary>
        /// Builds one CuisineTags per category, in input order, pairing each term with an image
        /// from ResolveTagName.
        /// </summary>
        public static List<CuisineTags> SetupTrendingCuisinesImages(List<Category> categories)
        {
            if (TagsData == null)
            {
                LoadTagsData();
            }

            var tags = new List<CuisineTags>();
            foreach (var cat in categories)
            {
                tags.Add(new CuisineTags()
                {
                    TagName = cat.term,
                    ImagePath = ResolveTagName(cat.term)
                });
            }

            return tags;
        }

        /// <summary>
        /// The first TagAssets with a comma-separated piece that the search tag starts with (both
        /// trimmed, ignoring case) supplies its HDImage; otherwise a default thumbnail URL is
        /// returned. Example: Tag "rice, biryani" and search "Rice Bowl" match on "rice". An empty
        /// piece, as from a trailing comma, matches any search tag.
        /// </summary>
        private static string ResolveTagName(string searchTag)
        {
            var imagePath = "https://drive.google.com/thumbnail?id=DEFAULT_TAG_IMAGE_ID";
            foreach (var tag in TagsData)
            {
                var pairs = tag.Tag.Split(',').ToList<string>().FindAll(o => { return searchTag.Trim().ToLower().StartsWith(o.Trim().ToLower()); }).ToList();
                if (pairs.Count > 0)
                {
                    imagePath = tag.HDImage;
                    break;
                }
            }

            return imagePath;
        }

        /// <summary>
        /// Shuffles in place and returns the same list. Step i swaps item i with a random index
        /// from 0 to i, so step 0 never moves anything.
        /// </summary>
        public static List<T> Shuffle<T>(List<T> list)
        {
            Random rng = new Random();

            for (int i = 0; i < list.Count; i++)
            {
                int s = rng.Next(0, i + 1);
                T value = list[s];
                list[s] = list[i];
                list[i] = value;
            }

            return list;
        }

        /// <summary>
        /// This public static list of five strings can be changed by callers.
        /// </summary>
        public static List<string> SearchQuotes = new List<string>()
        {
            "Searching Quotes 1",
            "Searching Quotes 2",
            "Searching Quotes 3",
            "Searching Quotes 4",
            "Searching Quotes 5"
        };
    }
}
