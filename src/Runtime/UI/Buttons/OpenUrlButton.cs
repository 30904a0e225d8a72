/*
 * Opens a web address when the required Button is clicked. The address is either the fixed url
 * field or a localized string looked up by urlLocaId.
 */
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
    [RequireComponent(typeof(Button))]
    public class OpenUrlButton : MonoBehaviour
    {
        [SerializeField]
        private bool useLocalizedUrl;
        [SerializeField]
        [ConditionalField(nameof(useLocalizedUrl), true)]
        [Tooltip("Is also used as fallback if url cannot be localized")]
        private string url = string.Empty;
        [SerializeField]
        [ConditionalField(nameof(useLocalizedUrl))]
        private string urlLocaId = string.Empty;


        private void Awake()
        {
            this.GetComponent<Button>().onClick.AddListener(OnClickUrl);
        }

        private void OnClickUrl()
        {
            if (useLocalizedUrl)
            {
                // Looks up urlLocaId for the current language, with url passed as the fallback
                // that the field's tooltip describes, and English also supplied to the lookup.
                Application.OpenURL(LocaDB.Get(urlLocaId, CurrentSettings.currentLanguage, url, LocaLanguage.english));
            }
            else
                Application.OpenURL(url);

        }
    }
}
