/*
 * Fades a grid weight float on a set of shared materials in and out as the overlay is enabled and
 * disabled. A coroutine eases the value over fadeTime and sets IsUpdating while it runs. Enabling
 * or disabling during a fade stops it and jumps straight to the end value. Disabling with no fade
 * running calls the base disable only after the fade-out ends.
 */
using System;
using System.Collections;
using TerraScape.Map;
using UnityEngine;

namespace TerraScape.Gameplay
{
    public class MaterialOverlay : MapOverlay
    {
        [SerializeField] protected string gridValueKeyword = "_GridOverlayWeight";
        [SerializeField] protected float gridStrength = 0.35f;
        [SerializeField] protected float fadeTime = 0.5f;
        /// <summary>
        /// Shared material assets, so setting the float changes every renderer that uses them.
        /// </summary>
        [SerializeField] protected Material[] sharedMaterials;

        public override void CreateOverlay(Transform parent, RectTransform buttonContainer)
        {
            base.CreateOverlay(parent, buttonContainer);
            SetMaterials(0.0f);
            TryActivateByDefault();
        }

        /// <summary>
        /// Mid-fade, StopAllCoroutines drops the running fade's completion callback, so the base
        /// disable is called directly here.
        /// </summary>
        public override void OnOverlayDisable()
        {
            if (!IsUpdating)
            {
                StartCoroutine(Fade(startValue: gridStrength, targetValue: 0, () => base.OnOverlayDisable()));
                return;
            }

            IsUpdating = false;
            StopAllCoroutines();
            SetMaterials(0.0f);
            base.OnOverlayDisable();

        }

        public override void OnOverlayEnable()
        {
            if (!IsUpdating)
            {
                base.OnOverlayEnable();
                StartCoroutine(Fade(startValue: 0, targetValue: gridStrength, null));
                return;
            }
            IsUpdating = false;
            StopAllCoroutines();
            SetMaterials(gridStrength);
            base.OnOverlayEnable();

        }

        private void SetMaterials(float value)
        {
            for (int i = 0; i < sharedMaterials.Length; i++)
            {
                sharedMaterials[i].SetFloat(gridValueKeyword, value);
            }
        }

        /// <summary>
        /// True hides the grid by setting the weight to 0, and false restores gridStrength; the
        /// call is ignored while the overlay is inactive.
        /// </summary>
        public override void Hide(bool state)
        {
            if(IsActive)
                SetMaterials(state ? 0.0f : gridStrength);
        }
        /// <summary>
        /// Lerp starts each frame from the previous value, so the fade eases out: with fadeTime
        /// 0.5, frames of 0.1 and a target of 0.35 from 0, the value goes 0.07 then 0.182. On the
        /// final pass timer/fadeTime is at least 1, which lands exactly on the target. With
        /// fadeTime 0 or less the loop never runs and no value is set.
        /// </summary>
        private IEnumerator Fade(float startValue, float targetValue, Action onComplete)
        {
            IsUpdating = true;
            float currentValue = startValue;
            float timer = 0;
            while (timer < fadeTime)
            {
                timer += Time.deltaTime;
                currentValue = Mathf.Lerp(currentValue, targetValue, timer / fadeTime);
                for (int i = 0; i < sharedMaterials.Length; i++)
                {
                    sharedMaterials[i].SetFloat(gridValueKeyword, currentValue);
                }
                yield return null;
            }

            onComplete?.Invoke();
            IsUpdating = false;
        }

        protected virtual void SetMatarialFloatValue(string keyWord, float value)
        {
            Debug.LogErrorFormat("SetMatarialFloatValue needs to be overridden!");
        }
    }
}
