/*
 * Moves a notice in world space and sets its text to the point count with a leading plus sign, so
 * 5 points become "+5"; SetPositionAndPoints does both in one call.
 */
using TerraScape.TickSystem;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace TerraScape.UI
{
	public class RecycleNotice : Notice
	{
        public void ShowMergedBuildingNotice(Vector3 position)
        {
            transform.position = position;
        }

        public void SetPoints(int points)
        {
            string locaText = "+" + points;
            SetNoticeLoca(locaText, null);
        }

        public void SetPositionAndPoints(Vector3 position, int points)
        {
            transform.position = position;

            string pointString = "+" + points;
            SetNoticeLoca(pointString, null);
        }
    }
}
