/*
 * SetValue enforces a minimum on a TMP input field: with limit 30, empty, non-numeric or "12"
 * become "30", while "45" stays.
 */
using TMPro;
using UnityEngine;

namespace TerraScape.UI
{
    public class InputFieldLimiter : MonoBehaviour
    {
        [SerializeField] private int limit = 30;
        [SerializeField] private TMP_InputField inputField;

        public void SetValue()
        {
            if (this.inputField != null)
            {
                if (string.IsNullOrEmpty(this.inputField.text) || !int.TryParse(this.inputField.text, out int value) || value < this.limit)
                {
                    this.inputField.text = this.limit.ToString();
                }
            }
        }
    }
}
