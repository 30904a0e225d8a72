/*
 * Shows a news banner that opens a web page, choosing between a configured custom link and the
 * latest Steam news for the app. On Start, a date check decides whether the custom button is
 * shown. Otherwise a coroutine asks the Steam news web API for recent items and picks one by tag
 * and age. It then loads that item's page to read its og:image thumbnail, and only if that texture
 * loads does it show the dynamic button. Both buttons share OnClickUrl, and the coroutine rewrites
 * url and useLocalizedUrl so that handler opens the chosen news page. The nested classes mirror
 * the API's JSON so JsonUtility can fill them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TerraScape.Loca;
using TerraScape.Settings;
using MyBox;
using TerraScape.Utilities;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.Serialization;

namespace TerraScape.UI
{
    public class NewsButton : MonoBehaviour
    {
        [SerializeField]
        private GameObject content;

        // CUSTOM

        [Space(20)]
        [Header("CUSTOM NEWS")]
        [SerializeField]
        [FormerlySerializedAs("button")]
        private Button customNewsButton;
        /// <summary>
        /// When true, OnClickUrl looks up the address by urlLocaId, with url kept as the fallback
        /// value.
        /// </summary>
        [SerializeField]
        private bool useLocalizedUrl;
        [SerializeField]
        [ConditionalField(nameof(useLocalizedUrl), true)]
        [Tooltip("Is also used as fallback if url cannot be localized")]
        private string url = string.Empty;
        [SerializeField]
        [ConditionalField(nameof(useLocalizedUrl))]
        private string urlLocaId = string.Empty;
        [SerializeField]
        private bool tryUseSteamOverlay = true;

        /// <summary>
        /// When off, CheckShowCustomButton returns true, so the custom button is always shown.
        /// </summary>
        [Header("if checked: -> will only shown between those dates")]
        [SerializeField]
        private bool checkDates;
        [Header("Dates MUST be in format: yyyy-MM-dd HH-mm-ss UTC")]
        [SerializeField]
        [ConditionalField(nameof(checkDates))]
        [Tooltip("Steam events usually start/end at 10am PST -> 18:00 UTC")]
        private string startDateTime = "2999-01-01 00-00-00";
        [SerializeField]
        [ConditionalField(nameof(checkDates))]
        private string endDateTime = "2999-01-01 23-59-59";

        // STEAM NEWS INFO

        [Space(20)]
        [Header("DYNAMIC STEAM NEWS")]
        [SerializeField]
        private bool useDynamicSteamNewsIfCustomIsNotWithinDateRange = true;
        [Header("Steam docu: https://partner.steamgames.com/doc/webapi/ISteamNews")]
        [SerializeField]
        [ReadOnly]
        private string steamWebApiUrl = "https://api.steampowered.com/ISteamNews/GetNewsForApp/v2/?appid=YOUR_STEAM_APP_ID";
        [SerializeField]
        private Button dynamicSteamNewsButton;
        [SerializeField]
        private RawImage rawImage;
        /// <summary>
        /// Consulted only when showLatestNewsEventIfItsAPatch is false. An item with any tag
        /// exactly equal to one of these strings (a case-sensitive match) is skipped.
        /// </summary>
        [SerializeField]
        [ConditionalField(nameof(showLatestNewsEventIfItsAPatch), true)]
        [Tooltip("If false: we use tags to filter the latest bigger news")]
        private string[] ignoreNewsWithTags = new string[] { "patchnotes" };
        /// <summary>
        /// Number of items requested from the API in tag-filter mode; only those items are searched
        /// for a match.
        /// </summary>
        [SerializeField]
        [ConditionalField(nameof(showLatestNewsEventIfItsAPatch), true)]
        private int checkLatestNewsCount = 10;
        /// <summary>
        /// When true, only one item is requested and used whatever its tags, still subject to the
        /// age limit.
        /// </summary>
        [SerializeField]
        private bool showLatestNewsEventIfItsAPatch;
        /// <summary>
        /// Items older than this many days, measured against the current UTC time, are never
        /// chosen; for example, with 14 an item 10 days old qualifies and one 20 days old does not.
        /// </summary>
        [SerializeField]
        private int ignoreNewsOlderThanDays = 14;

        private void Start()
        {
            Initialize();
        }

        private void Initialize()
        {
            // A custom button that passes the date check wins, and the Steam lookup is never
            // started.
            if (CheckShowCustomButton())
            {
                content.SetActive(true);
                customNewsButton.gameObject.SetActive(true);
                customNewsButton.onClick.AddListener(OnClickUrl);

                dynamicSteamNewsButton.gameObject.SetActive(false);
            }
            else
            {
                customNewsButton.gameObject.SetActive(false);
                customNewsButton.interactable = false;

                if (useDynamicSteamNewsIfCustomIsNotWithinDateRange)
                {
                    StartCoroutine(TryGetDynamicSteamInfo());
                }
                else
                {
                    // With neither source available, the whole banner stays hidden.
                    content.SetActive(false);
                }
            }
        }

        private bool CheckShowCustomButton()
        {
            if (checkDates)
            {
                // If either date string is empty, the method falls through to false and the custom
                // button is hidden.
                if (!string.IsNullOrEmpty(startDateTime) && !string.IsNullOrEmpty(endDateTime))
                {
                    var now = DateTime.Now.ToUniversalTime();

                    // ParseExact throws if the string does not match Timestamp.dateTimeParseFormat
                    // exactly under the invariant culture.
                    var startDateTo = DateTime.ParseExact(startDateTime,
                        Timestamp.dateTimeParseFormat,
                        System.Globalization.CultureInfo.InvariantCulture);

                    // The configured times are written in UTC, so marking the parsed values Utc
                    // lets them compare directly with the current UTC time.
                    startDateTo = DateTime.SpecifyKind(startDateTo, DateTimeKind.Utc);

                    var endDateTo = DateTime.ParseExact(endDateTime,
                        Timestamp.dateTimeParseFormat,
                        System.Globalization.CultureInfo.InvariantCulture);

                    endDateTo = DateTime.SpecifyKind(endDateTo, DateTimeKind.Utc);

                    // Shown when start <= now and not now > end, so both boundaries count as
                    // inside; a current time equal to endDateTime still shows the button.
                    var startDateCheck = now.ToUniversalTime().CompareTo(startDateTo) >= 0;
                    var endDateCheck = now.ToUniversalTime().CompareTo(endDateTo) > 0;

                    if (startDateCheck && !endDateCheck)
                        return true;

                }
                return false;
            }

            return true;
        }

        private void OnClickUrl()
        {
            string finalUrl = url;

            if (useLocalizedUrl)
            {
                finalUrl = LocaDB.Get(urlLocaId, CurrentSettings.currentLanguage, url, LocaLanguage.english);
            }

            // The overlay is tried only when the flag is set and the Steam manager reports both
            // initialization and a Steam project. Any exception from the overlay call falls back
            // to the system browser.
            if(tryUseSteamOverlay && Terrascape.Steamworks.SteamManager.Initialized && Terrascape.Steamworks.SteamManager.IsSteamProject)
            {
                try
                {
                    Steamworks.SteamFriends.ActivateGameOverlayToWebPage(finalUrl, Steamworks.EActivateGameOverlayToWebPageMode.k_EActivateGameOverlayToWebPageMode_Default);
                }
                catch(Exception)
                {
                    // Fallback
                    Application.OpenURL(finalUrl);
                }
            }
            else
            {
                Application.OpenURL(finalUrl);
            }
        }

        // Dynamic Steam
        private IEnumerator TryGetDynamicSteamInfo()
        {
            // The banner stays hidden unless every step below succeeds, since only the final
            // branch shows it again.
            content.SetActive(false);

            // Latest mode asks for a single item, giving "&maxlength=50&count=1"; tag-filter mode
            // asks for checkLatestNewsCount items, for example "&count=10" with the default.
            string cmdUrl = $"{steamWebApiUrl}&maxlength=50&count={(showLatestNewsEventIfItsAPatch ? 1 : checkLatestNewsCount)}";

            UnityWebRequest allNewsRequest = UnityWebRequest.Get(cmdUrl);
            yield return allNewsRequest.SendWebRequest();
            // An empty or unmatched response yields null and the coroutine ends with nothing
            // shown.
            var newsUrl = GetLatestNewsUrl(allNewsRequest.downloadHandler.text, showLatestNewsEventIfItsAPatch);

            if (!string.IsNullOrEmpty(newsUrl))
            {
                UnityWebRequest newsRequest = UnityWebRequest.Get(newsUrl);
                yield return newsRequest.SendWebRequest();

                // The news page's HTML is scanned rather than parsed, so only the og:image meta
                // tag in its exact quoted form is found.
                var thumbnailUrl = GetThumbnailUrl(newsRequest.downloadHandler.text);

                if (!string.IsNullOrEmpty(thumbnailUrl))
                {
                    UnityWebRequest thumbnailRequest = UnityWebRequestTexture.GetTexture(thumbnailUrl);
                    yield return thumbnailRequest.SendWebRequest();

                    Texture texture = ((DownloadHandlerTexture)thumbnailRequest.downloadHandler).texture;

                    if (texture != null)
                    {
                        rawImage.texture = texture;
                        content.SetActive(true);
                        // Pointing url at the news page and clearing useLocalizedUrl makes the
                        // shared OnClickUrl open this item instead of the custom link.
                        url = newsUrl;
                        useLocalizedUrl = false;
                        dynamicSteamNewsButton.onClick.AddListener(OnClickUrl);
                        dynamicSteamNewsButton.gameObject.SetActive(true);
                    }
                }
            }
        }

        private string GetLatestNewsUrl(string json, bool latestNews)
        {
            if (!string.IsNullOrEmpty(json))
            {
                var steamNews = JsonUtility.FromJson<SteamNews>(json);
                if (steamNews.appnews != null && steamNews.appnews.newsitems.Count > 0)
                {
                    // Latest mode checks only the first item; if it is too old, null is returned
                    // and no later item is tried.
                    if (latestNews)
                    {
                        var now = DateTime.Now;
                        now = now.ToUniversalTime();
                        if (now.Subtract(steamNews.appnews.newsitems[0].utcDateTime).TotalDays <= ignoreNewsOlderThanDays)
                        {
                            return steamNews.appnews.newsitems[0].url;
                        }
                        return null;
                    }
                    else
                    {
                        // Items are checked in response order, and the first one that is neither
                        // tagged out nor too old is returned.
                        for (int i = 0; i < steamNews.appnews.newsitems.Count; i++)
                        {
                            var ignoreNews = false;
                            if (steamNews.appnews.newsitems[i].tags != null)
                            {
                                // The !ignoreNews conditions stop both inner loops as soon as one
                                // tag matches.
                                for (int j = 0; j < steamNews.appnews.newsitems[i].tags.Length && !ignoreNews; j++)
                                {
                                    for (int k = 0; k < ignoreNewsWithTags.Length && !ignoreNews; k++)
                                    {
                                        if (steamNews.appnews.newsitems[i].tags[j].Equals(ignoreNewsWithTags[k]))
                                        {
                                            ignoreNews = true;
                                        }
                                    }
                                }
                            }
                            if (!ignoreNews)
                            {
                                var now = DateTime.Now;
                                now = now.ToUniversalTime();
                                if (now.Subtract(steamNews.appnews.newsitems[i].utcDateTime).TotalDays <= ignoreNewsOlderThanDays)
                                {
                                    return steamNews.appnews.newsitems[i].url;
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        private string GetThumbnailUrl(string data)
        {
            if (!string.IsNullOrEmpty(data))
            {
                // Looks for the literal og:image meta prefix; absent, the method returns null.
                int start = data.IndexOf("<meta property=\"og:image\" content=\"");
                if (start > -1)
                {
                    // 35 is the length of the searched prefix, so start now points at the first
                    // character of the image address.
                    start += 35;
                    // The address ends at the next quote-and-bracket pair; for content="X">, the
                    // substring is X. A missing closing pair returns null.
                    int end = data.IndexOf("\">", start);
                    if (end > -1)
                    {
                        return data.Substring(start, end - start);
                    }
                }
            }
            return null;
        }

        [Serializable] // this needs to be here for unity Jsonutility to work.
        public class SteamNews
        {
            public Appnews appnews;
        }

        [Serializable] // this needs to be here for unity Jsonutility to work.
        public class Appnews
        {
            public int appid;
            /// <summary>
            /// Read by GetLatestNewsUrl in the order given; an empty list makes it return null.
            /// </summary>
            public List<NewsItem> newsitems;
            public int count;
        }

        [Serializable] // this needs to be here for unity Jsonutility to work.
        public class NewsItem
        {
            public string gid;
            public string title;
            public string url;
            public bool is_external_url;
            public string author;
            public string contents;
            public string feedlabel;
            /// <summary>
            /// Seconds since the Unix epoch; utcDateTime adds this to 1970-01-01 UTC for the age
            /// checks.
            /// </summary>
            public long date;
            public string feedname;
            public int feed_type;
            public int appid;
            public string[] tags;

            // date is in unix timestamp -> convert it to DateTime
            public DateTime utcDateTime => new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(date).ToUniversalTime();
        }
    }
}
