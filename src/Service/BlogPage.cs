/*
 * Reads the promotions record from a Firebase Realtime Database. FirebaseClient is used only to
 * build the Promotions node's URL, which a plain HttpClient GET then fetches and deserializes into
 * Promotions.
 */
using Firebase.Database;
using Firebase.Database.Query;
using fenrarel.Interfaces;
using fenrarel.Models;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace fenrarel.Service
{
    /// <summary>
    /// Promotional stuffs
    /// </summary>
    public class BlogPage : IBlogPage<Promotions>
    {
        public static string DatabaseUrl { get; set; } = "https://YOUR_FIREBASE_PROJECT.firebaseio.com/";
        const string ResourceName = "Promotions";

        public async Task<Promotions> CheckPromotionalUpdates()
        {
            
            Promotions prm = null;
            
            try
            {
                FirebaseOptions options = null;
                var Firebase = new FirebaseClient(DatabaseUrl, options);
                // Only the URL is built here; the FirebaseClient itself performs no read.
                var Url = await Firebase.Child(ResourceName).BuildUrlAsync();
                using var client = new HttpClient();
                //Http Response
                var json = await client.GetStringAsync(Url);
                prm = JsonConvert.DeserializeObject<Promotions>(json);
            }
            catch (Exception ex)
            {
                var exceptionMessage = ex.Message;
            }
            // Null comes back whenever the request or deserialization throws, so callers must
            // check for it.
            return await Task.FromResult(prm);
        }
    }
}
