/*
 * Places every child on a circle around this object, spread evenly over an arc centred on
 * startAngle, and can rotate each child to face outward. The arc is rebuilt on enable, every frame
 * and on each layout input request, so the two SetLayout methods need do nothing. With
 * useScrollAnchor, the anchor rect is sized to fit the children and its horizontal position
 * becomes an extra angle, so scrolling that rect turns the arc.
 */
using System.Linq;
using MyBox;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityUI = UnityEngine.UI;

namespace TerraScape.UI
{
public class RadialLayout : LayoutGroup
{
	[SerializeField] private float radialDistance;
	[SerializeField] [Range(0, 360.0f)] private float startAngle;
	[SerializeField] [Range(0, 180.0f)] private float maxAngleOffset;

	[SerializeField] [Range(0, 180.0f)] private float maxElementDistanceAngle;

	[SerializeField] private bool invertedChildOrder;
	[SerializeField] private bool applyRotationToChildren;
	
	[SerializeField] private float padding;

	[SerializeField] private bool useScrollAnchor;
	[SerializeField] [ConditionalField(nameof(useScrollAnchor))] private RectTransform scrollAnchor;

	public bool Inverted
    {
		get { return invertedChildOrder; }
    }

	public float MaxAngleOffset
    {
        get
        {
            return maxAngleOffset;
        }
    }

    protected override void OnEnable()
	{
		base.OnEnable();
		CalculateRadial();
	}

    public void Update()
    {
		CalculateRadial();
	}

    public override void SetLayoutHorizontal() { }
    public override void SetLayoutVertical() { }
    public override void CalculateLayoutInputVertical() { CalculateRadial(); }
    public override void CalculateLayoutInputHorizontal() { CalculateRadial(); }

    private void CalculateRadial()
    {
        m_Tracker.Clear();
        int childCount = transform.childCount;
        if (childCount == 0)
            return;

        int index = Mathf.Max(1, childCount - 1);

        // Spacing is the full arc divided by the gaps, capped at maxElementDistanceAngle. For
        // example, 5 children with offset 60 and cap 20 give 120/4 = 30, capped to 20, so after
        // the start shift below they sit at startAngle -40, -20, 0, 20 and 40.
        float angleDistance = Mathf.Min(maxElementDistanceAngle, (maxAngleOffset * 2) / index);

        float angleStart = startAngle - (childCount > 1 ? index * angleDistance / 2 : 0);

        if (useScrollAnchor)
        {
	        float segmentRad = maxElementDistanceAngle * Mathf.Deg2Rad;
	        float segmentChordWidth = 2f * radialDistance * Mathf.Sin(segmentRad / 2f);

	        if (scrollAnchor != null)
	        {
		        scrollAnchor.SetWidth(transform.childCount * segmentChordWidth + padding);

		        float position = scrollAnchor.anchoredPosition.x;

		        float sectionWidthInDegree = (float)childCount * maxElementDistanceAngle ;

		        // Given the width just set, this is pixels per degree, one chord per segment
		        // angle. For example, radius 100 and 20 degrees give a chord of about 34.7, so
		        // moving the anchor 34.7 units right turns the arc by 20 degrees.
		        float worldToAngle = (scrollAnchor.rect.width -  padding) / sectionWidthInDegree;
		                
		        float angleOffset = position / worldToAngle;
		                
		        angleStart += angleOffset;
	        }
        }

        for (int i = 0; i < childCount; i++)
        {
            int visualIndex = invertedChildOrder ? childCount - 1 - i : i;

            RectTransform child = (RectTransform)transform.GetChild(visualIndex);
            if (child != null)
            {
                // A z rotation of minus the angle turns the child's up axis to (sin, cos), the
                // same direction it is placed in.
                if(applyRotationToChildren) child.transform.eulerAngles = new Vector3(0f, 0f, -angleStart);

                m_Tracker.Add(this, child,
                    DrivenTransformProperties.Anchors |
                    DrivenTransformProperties.AnchoredPosition |
                    DrivenTransformProperties.Pivot);

                // Angle 0 points straight up and angles grow clockwise, so 90 degrees gives (1,
                // 0).
                Vector3 pos = new Vector3(Mathf.Sin(angleStart * Mathf.Deg2Rad), Mathf.Cos(angleStart * Mathf.Deg2Rad), 0);

                child.localPosition = pos * radialDistance;

                child.anchorMin = child.anchorMax = child.pivot = new Vector2(0.5f, 0.5f);

                angleStart += angleDistance;
            }
        }
    }

    public void SetStartAngle(float startAngle)
    {
        this.startAngle = startAngle;
    }
}
}
