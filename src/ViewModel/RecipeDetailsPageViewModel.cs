/*
 * Turns one recipe post's HTML into an ingredient list and a sequence of steps for a page to bind
 * to, and falls back to the raw HTML when that fails. Either constructor cleans the HTML and finds
 * its h3 tags. With at least two, the text before the second h3 is parsed for ingredients and the
 * rest for steps, each by a command that posts its parser to the main thread after a delay. Each
 * parser sets a completion flag and calls AnalyzeSteps, which switches to the raw HTML once both
 * are done and either list is empty. A MessagingCenter message makes every subscribed instance
 * hide its step images.
 */
using fenrarel.ViewModel;
using fenrarel.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading.Forms;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Drawing;
using fenrarel.Interfaces;
using System.Net;

namespace fenrarel.ViewModel
{
    public class RecipeDetailsPageViewModel : BaseViewModel
    {

        /// <summary>
        /// Replacing this collection raises no change notification; the parsers only add to the
        /// existing collection, which notifies through ObservableCollection itself.
        /// </summary>
        public ObservableCollection<RecipeIngredients> Ingredients { get; set; }
        private ObservableCollection<RecipeSteps> steps;

        public ObservableCollection<RecipeSteps> Steps
        {
            get { return steps; }
            set {
                if (steps != value)
                {
                    steps = value;
                    OnPropertyChanged("Steps");
                }
                
            }
        }
        public RecipeIngredients _ing { get; set; }
        public RecipeSteps _step { get; set; }
        public string RecipeImage { get; set; }
        public string StepsHeading { get; set; }
        /// <summary>
        /// Every assignment in this class sets ShowAssisted and ShowBackup as opposites: the parsed
        /// view or the raw HTML view.
        /// </summary>
        private bool showAssisted;

        public bool ShowAssisted
        {
            get { return showAssisted; }
            set {
                if (showAssisted !=value)
                {
                    showAssisted = value;
                    OnPropertyChanged("ShowAssisted");
                }
            }
        }
        private bool showBackup;

        public bool ShowBackup
        {
            get { return showBackup; }
            set
            {
                if (showBackup != value)
                {
                    showBackup = value;
                    OnPropertyChanged("ShowBackup");
                }
            }
        }
        /// <summary>
        /// Only one of CurrentItem and CurrentEntry is set, depending on the constructor, and
        /// IsEntry tells AnalyzeSteps which one to read.
        /// </summary>
        private items CurrentItem;
        private entry CurrentEntry;
        public bool IsEntry { get; set; }
        private string htmlContent;

        public string HTMLContent
        {
            get { return htmlContent; }
            set {
                if (htmlContent != value)
                {
                    htmlContent = value;
                    OnPropertyChanged("HTMLContent");
                }
            }
        }
        /// <summary>
        /// Set to true only by the raw HTML fallback in AnalyzeSteps.
        /// </summary>
        private bool showNavBar;

        public bool ShowNavBar
        {
            get { return showNavBar; }
            set {
                if (showNavBar != value)
                {
                    showNavBar = value;
                    OnPropertyChanged("ShowNavBar");
                }
            }
        }

        private bool isViewImages;

        public bool IsViewImages
        {
            get { return isViewImages; }
            set
            {
                if (isViewImages != value)
                {
                    isViewImages = value;
                    OnPropertyChanged("IsViewImages");
                }
            }
        }
        private bool isIngredientsBusy;

        public bool IsIngredientsBusy
        {
            get { return isIngredientsBusy; }
            set
            {
                if (isIngredientsBusy != value)
                {
                    isIngredientsBusy = value;
                    OnPropertyChanged("IsIngredientsBusy");
                }
            }
        }
        private bool isStepsBusy;

        public bool IsStepsBusy
        {
            get { return isStepsBusy; }
            set
            {
                if (isStepsBusy != value)
                {
                    isStepsBusy = value;
                    OnPropertyChanged("IsStepsBusy");
                }
            }
        }
        /// <summary>
        /// AnalyzeSteps acts only after both flags are true; nothing in this class resets them.
        /// </summary>
        public bool IsIngCompleted { get; set; }
        public bool IsStepsCompleted { get; set; }

        /// <summary>
        /// The cleaned content, shared by both parsers together with headings.
        /// </summary>
        private string html = "";
        /// <summary>
        /// Matches only the opening "&lt;h3", so each h3 gives one match whose Index is a split
        /// point.
        /// </summary>
        Regex rgxHeadings = new Regex("<h3", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.CultureInvariant);
        Regex rgxIngSubHeadings = new Regex("<h4", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.CultureInvariant);
        /// <summary>
        /// Case-sensitive, so only lowercase li tags match; the lazy match ends at the first
        /// "/li&gt;", as in "&lt;li&gt;2 eggs&lt;/li&gt;".
        /// </summary>
        Regex rgxLi = new Regex(@"<li.*?\/li>", RegexOptions.Compiled);
        /// <summary>
        /// Runs from "&lt;h4" to the first "h4&gt;" preceded by any character, normally the closing
        /// tag.
        /// </summary>
        Regex rgxIngReadSubHeadings = new Regex("<h4.*?.h4>", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.CultureInvariant);
        Regex rgxStepsImages = new Regex(@"<img.*?>", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.CultureInvariant);
        /// <summary>
        /// Lazy, so a match ends at the first "/ul&gt;" after its opening tag.
        /// </summary>
        Regex rgxStepsULs = new Regex(@"<ul.*?\/ul>", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.CultureInvariant);
        /// <summary>
        /// The match includes the src= prefix and both quotes, which SetupImages strips.
        /// </summary>
        Regex rgxStepsImageSrcs = new Regex("(src=\".*?\")", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.CultureInvariant);
        /// <summary>
        /// Computed once in the constructor; both parsers read headings[1].
        /// </summary>
        MatchCollection headings;

        public RecipeDetailsPageViewModel(items item)
        {
            CurrentItem = item;
            // Only the part before the first '|' is kept: "Soup | Blog" becomes "Soup ".
            Title = item?.title;
            if (Title != null && Title.Contains("|"))
            {
                Title = Title.Split('|')[0];
            }
            Ingredients = new ObservableCollection<RecipeIngredients>();
            Steps = new ObservableCollection<RecipeSteps>();
            LoadIngredientsCommand = new Command(async () => await ExecuteRecipeIngredientsCommand());
            LoadStepsCommand = new Command(async () => await ExecuteRecipeStepsCommand());
            LoadHideStepsImagesCommand = new Command(async () => await ExecuteHideStepImagesCommand());
            RecipeImage = item.image?.FirstOrDefault()?.url;
            // The verbatim pattern removes each two-backslash pair; removing newlines lets the
            // '.'-based patterns, which don't match a line break, span what were separate lines.
            html = item.content.Replace(@"\\", "").Replace(System.Environment.NewLine, "");
            headings = rgxHeadings.Matches(html);
            // Both parsers split at headings[1], so with zero or one h3 no parser runs and the raw
            // HTML is shown at once.
            if (headings.Count > 1)
            {
                ShowBackup = false;
                ShowAssisted = true;
                // Each command only starts a thread, so the constructor returns before any parsing
                // begins.
                LoadIngredientsCommand.Execute(null);
                LoadStepsCommand.Execute(null);
            }
            else
            {
                ShowBackup = true;
                ShowAssisted = false;
                HTMLContent = item.content;
            }
            // The handler clears HasImages on every step; since it doesn't filter by sender, a
            // message sent by any instance reaches this one.
            MessagingCenter.Instance.Subscribe<string>(this, "OnHideImages2", (message) =>
              {
                  for (int i = 0; i < Steps.Count; i++)
                      Steps[i].HasImages = false;
                  OnPropertyChanged("Recipe");
              });
        }

        public RecipeDetailsPageViewModel(entry item)
        {
            IsEntry = true;
            CurrentEntry = item;
            Title = item?.Title?.Title;
            if (Title != null && Title.Contains("|"))
            {
                Title = Title.Split('|')[0];
            }
            Ingredients = new ObservableCollection<RecipeIngredients>();
            Steps = new ObservableCollection<RecipeSteps>();
            LoadIngredientsCommand = new Command(async () => await ExecuteRecipeIngredientsCommand());
            LoadStepsCommand = new Command(async () => await ExecuteRecipeStepsCommand());
            LoadHideStepsImagesCommand = new Command(async () => await ExecuteHideStepImagesCommand());
            RecipeImage = item.Thumbnail?.Image;
            html = item.Content.HTML.Replace(@"\\", "").Replace(System.Environment.NewLine, "");
            headings = rgxHeadings.Matches(html);
            if (headings.Count > 1)
            {
                ShowBackup = false;
                ShowAssisted = true;
                // Posted to the main thread, so unlike the items constructor the commands start
                // only after this constructor and the current main-thread work have finished.
                Device.BeginInvokeOnMainThread(()=>LoadIngredientsCommand.Execute(null));
                Device.BeginInvokeOnMainThread(()=>LoadStepsCommand.Execute(null));
            }
            else
            {
                ShowBackup = true;
                ShowAssisted = false;
                HTMLContent = item.Content.HTML;
            }
            MessagingCenter.Instance.Subscribe<string>(this, "OnHideImages2", (message) =>
            {
                for (int i = 0; i < Steps.Count; i++)
                    Steps[i].HasImages = false;
                OnPropertyChanged("Recipe");
            });
        }
        public Command LoadIngredientsCommand { get; set; }
        async Task ExecuteRecipeIngredientsCommand()
        {
            if (IsBusy)
                return;
            IsBusy = true;
            IsIngredientsBusy = true;
            // The thread only posts _GetAllIngredients back to the main thread, so the parsing and
            // the collection changes happen on the UI thread.
            var task = new Thread(() => { Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(_GetAllIngredients); });
            task.Start();
            // IsBusy is cleared as soon as the thread starts; IsIngredientsBusy stays set until
            // _GetAllIngredients finishes.
            IsBusy = false;
        }
        async Task ExecuteRecipeStepsCommand()
        {
            // There is no IsBusy check here, so this runs even while IsBusy is set.
            IsBusy = true;
            IsStepsBusy = true;
            var t = new Thread(() => { Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(_GetAllSteps); });
            t.Start();
            IsBusy = false;
        }
        public Command LoadStepsCommand { get; set; }
        public Command LoadHideStepsImagesCommand { get; set; }
        async Task ExecuteHideStepImagesCommand()
        {
            // After a one-second wait, clears images here and then sends the message that the
            // constructors subscribe to, so every subscribed instance clears its steps too.
            await Task.Delay(1000);
            foreach (var st in Steps)
                st.HasImages = false;
            OnPropertyChanged("Steps");
            MessagingCenter.Send<string>("true", "OnHideImages2");
        }

        async void _GetAllIngredients()
        {
            await Task.Delay(1000);
            // headings[1] exists because the commands are only run when there are at least two h3
            // tags.
            var tmpIndex = headings[1].Index;
            string tmpTxt = html.Substring(0, tmpIndex);
            MatchCollection tmpHeadings = rgxIngSubHeadings.Matches(tmpTxt);
            // Each h4 starts one named ingredient section.
            if (tmpHeadings.Count > 0)
            {
                for (int i = 0; i < tmpHeadings.Count; i++)
                {
                    try
                    {
                        if(Ingredients == null)
                            Ingredients = new ObservableCollection<RecipeIngredients>();
                        string sectionHtml;
                        RecipeIngredients section;
                        Match m;
                        MatchCollection matches1;
                        if (i < tmpHeadings.Count - 1)
                        {
                            // A section runs from its h4 up to the next one, or to the end of
                            // tmpTxt for the last: h4 tags at 100 and 400 in 700 characters give
                            // [100,400) and [400,700). Text before the first h4 belongs to no
                            // section.
                            int nextIndex = tmpHeadings[i + 1].Index;
                            int currentIndex = tmpHeadings[i].Index;
                            sectionHtml = tmpTxt.Substring(currentIndex, nextIndex - currentIndex);
                        }
                        else
                            sectionHtml = tmpTxt.Substring(tmpHeadings[i].Index);

                        section = new RecipeIngredients();
                        m = rgxIngReadSubHeadings.Match(sectionHtml);
                        // An unsuccessful Match has an empty Value, which selects the numbered
                        // fallback name.
                        if (m != null && m.Value.Length > 0)
                            section.SectionName = HtmlToPlainText(m.Value);
                        else
                            section.SectionName = $"Ingredient set {Ingredients.Count + 1}";
                        section.Ingredients = new List<Instruction>();
                        matches1 = rgxLi.Matches(sectionHtml);
                        if (matches1 != null && matches1.Count > 0)
                        {
                            foreach (var li in matches1)
                                section.Ingredients.Add(new Instruction { Text = HtmlToPlainText(Convert.ToString(li)).Trim() });
                        }
                        // A section with no list items is not added.
                        if (section.Ingredients != null && section.Ingredients.Count > 0)
                            Ingredients.Add(section);
                    }
                    catch (Exception ex)
                    { 
                        // Only the view flags change here; the loop goes on with the next section.
                        ShowBackup = true;
                        ShowAssisted = false;
                    }
                }
            }
            else
            {
                if (Ingredients == null)
                    Ingredients = new ObservableCollection<RecipeIngredients>();
                // Without h4 tags, every li before the second h3 goes into one section called
                // "Ingredients".
                RecipeIngredients section = new RecipeIngredients();
                section.SectionName = "Ingredients";
                section.Ingredients = new List<Instruction>();
                MatchCollection matches1 = rgxLi.Matches(tmpTxt);
                if (matches1 != null && matches1.Count > 0)
                {
                    foreach (var li in matches1)
                        section.Ingredients.Add(new Instruction { Text = HtmlToPlainText(Convert.ToString(li)).Trim() });
                }
                if (section.Ingredients != null && section.Ingredients.Count > 0)
                    Ingredients.Add(section);
            }
            // Whichever parser finishes second is the one whose AnalyzeSteps call can fall back to
            // the raw HTML.
            IsIngCompleted = true;
            AnalyzeSteps();
            IsIngredientsBusy = false;
        }

        async void _GetAllSteps()
        {
            // One and a half seconds, half a second longer than the ingredients parser.
            await Task.Delay(1500);
            StepsHeading = "Preparation steps";
            if(Steps == null)
                Steps = new ObservableCollection<RecipeSteps>();
            var tmpIndex = headings[1].Index;
            // The steps text runs from the second h3 to the end.
            string tmpTxt = html.Substring(tmpIndex);
            var _StepsImages = new List<Match>();
            foreach (Match imgMatch in rgxStepsImages.Matches(tmpTxt))
                _StepsImages.Add(imgMatch);
            var _StepsULs = new List<Match>();
            foreach (Match imgMatch in rgxStepsULs.Matches(tmpTxt))
                _StepsULs.Add(imgMatch);
            // Each loop pass consumes one img or ul match, so cnt is the number of entries the
            // loop builds.
            var cnt = _StepsImages.Count + _StepsULs.Count;
            int ix = 1, stepCount = 0;
            var _StepCountText = "";
            // Merges images and lists in document order: img at 10, ul at 50 and img at 80 give an
            // image entry, then "Step: 1", then another image entry.
            while ((_StepsImages.Count + _StepsULs.Count) > 0)
            {
                ix++;
                // On pass k, ix is k + 1, so this caps the loop at cnt + 1 passes.
                if (ix > (cnt + 2))
                    break;
                List<Instruction> _StepsContent = new List<Instruction>();
                List<string> _StepImageURLs = new List<string>();
                Match _tmpMatchImage = null; Match _tmpMatchStep = null;
                if (_StepsImages.Count > 0)
                    _tmpMatchImage = _StepsImages[0];
                if (_StepsULs.Count > 0)
                    _tmpMatchStep = _StepsULs[0];
                if (_tmpMatchStep != null)
                {
                    if (_tmpMatchImage != null)
                    {
                        // An img and a ul can't start at the same index, so exactly one of the two
                        // branches consumes a match.
                        if (_tmpMatchStep.Index < _tmpMatchImage.Index)
                            SetupSteps(ref rgxLi, ref _tmpMatchStep, ref _StepsContent, ref _StepsULs);
                    }
                    else
                        SetupSteps(ref rgxLi, ref _tmpMatchStep, ref _StepsContent, ref _StepsULs);
                }
                // After a ul was consumed, _tmpMatchStep still holds it, so the comparison below
                // fails and no image joins that pass.
                if (_tmpMatchImage != null)
                {
                    if (_tmpMatchStep != null)
                    {
                        if (_tmpMatchImage.Index < _tmpMatchStep.Index)
                            SetupImages(ref rgxStepsImageSrcs, ref _tmpMatchImage, ref _StepImageURLs, ref _StepsImages);
                    }
                    else
                        SetupImages(ref rgxStepsImageSrcs, ref _tmpMatchImage, ref _StepImageURLs, ref _StepsImages);
                }

                // Only entries with list text get a number; image-only entries keep an empty
                // StepCount.
                if (_StepsContent.Count > 0)
                {
                    stepCount++;
                    _StepCountText = "Step: " + stepCount.ToString();
                }
                // Every pass adds an entry, including a ul whose items are all empty, which gets
                // HasSteps false and no images.
                Steps.Add(new RecipeSteps { Steps = _StepsContent, StepImageURLs = _StepImageURLs, HasImages = _StepImageURLs.Count == 0 ? false : true, HasSteps = _StepsContent.Count == 0 ? false : true, StepCount = _StepCountText });
                _StepCountText = "";
            }
            IsStepsCompleted = true;
            AnalyzeSteps();
            IsStepsBusy = false;
        }

        private void AnalyzeSteps()
        {
            if (IsIngCompleted && IsStepsCompleted)
            {
                // Either list being empty means the parse gave no usable recipe, so the raw HTML
                // view takes over.
                if (Ingredients.Count == 0 || Steps.Count == 0)
                {
                    ShowAssisted = false;
                    ShowBackup = true;
                    if (IsEntry)
                        HTMLContent = CurrentEntry.Content.HTML;
                    else
                        HTMLContent = CurrentItem.content;
                    ShowNavBar = true;
                }
            }
        }

        private void SetupImages(ref Regex rgxStepsImageSrcs,ref Match tmpI,ref List<string> imgUrls,ref List<Match> prpImgSteps)
        {
            // tmpI is one whole img tag; each src attribute in it yields one URL.
            MatchCollection stepImageSrc = rgxStepsImageSrcs.Matches(tmpI.Value);
            foreach (Match srcImgStep in stepImageSrc)
            {
                // For src="a.jpg", removing "src=" gives "a.jpg" with its quotes, Substring(1)
                // drops the first quote and the cut at the next quote leaves a.jpg.
                var tmpImgSrcStr = srcImgStep.Value.Replace("src=", "");
                tmpImgSrcStr = tmpImgSrcStr.Substring(1);
                if (tmpImgSrcStr.IndexOf('\"') > 0)
                    tmpImgSrcStr = tmpImgSrcStr.Substring(0, tmpImgSrcStr.IndexOf('\"'));

                // Each size token is replaced anywhere in the URL: ".../s1600/pic.jpg" becomes
                // ".../s230/pic.jpg".
                imgUrls.Add(tmpImgSrcStr.Replace("s320", "s230")
                    .Replace("s1200", "s230")
                    .Replace("s1300", "s230")
                    .Replace("s1400", "s230")
                    .Replace("s1500", "s230")
                    .Replace("s1600", "s230")
                    .Replace("s1700", "s230")
                    .Replace("s1800", "s230")
                    .Replace("s1900", "s230"));
            }
            // remove matched item from list, also when it has no src to take
            prpImgSteps.Remove(tmpI);
        }

        private void SetupSteps(ref Regex rgxLi, ref Match tmpS, ref List<Instruction> stp, ref List<Match> prpSteps)
        {
            // Every li in the ul becomes a candidate instruction.
            MatchCollection stepTxt = rgxLi.Matches(tmpS.Value);
            foreach (Match txt in stepTxt)
            {
                // Items with no text after conversion are skipped; unlike ingredients the text is
                // not trimmed.
                if (HtmlToPlainText(txt.Value).Length > 0)
                    stp.Add(new Instruction { Text=HtmlToPlainText(txt.Value)});
            }
            // remove matched item from list
            prpSteps.Remove(tmpS);
        }
        /// <summary>
        /// Whitespace between tags is collapsed, br becomes a newline, every other tag is removed
        /// and then entities are decoded, so an encoded "&amp;lt;" stays text.
        /// </summary>
        private static String HtmlToPlainText(String html)
        {
            var _breaks = new Regex(@"<(br|BR)\s{0,1}\/{0,1}>", RegexOptions.Multiline);
            // Also removes an unclosed tag running to the end of the input.
            var _tags = new Regex(@"<[^>]*(>|$)", RegexOptions.Multiline);
            var _whitespace = new Regex(@"(>|$)(\s|\n|\r)+<", RegexOptions.Multiline);
            String newline = System.Environment.NewLine;

            String str = html;
            // Collapsing first keeps indentation between tags out of the text.
            str = _whitespace.Replace(str, "><");
            // Breaks are handled before tag removal, which would otherwise drop them with the
            // other tags.
            str = _breaks.Replace(str, newline);
            str = _tags.Replace(str, String.Empty);
            str = System.Net.WebUtility.HtmlDecode(str);

            // For example "<li>Salt &amp; pepper</li>" returns "Salt & pepper".
            return str;
        }
    }
}
