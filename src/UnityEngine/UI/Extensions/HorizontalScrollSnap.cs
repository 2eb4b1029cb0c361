/*
 * Snaps a horizontal ScrollRect to whole pages. Start disables the ScrollRect's inertia and
 * records the container's local position at each page's normalized scroll position. When a drag
 * ends, the container's shift since OnBeginDrag selects the target. Beyond ScrollThreshold,
 * GoToNext or GoToPrevious picks the recorded position nearest one ItemWidth from the drag start;
 * otherwise the nearest recorded position is used. Update then eases the container toward that
 * target until it arrives or OnDrag stops it.
 */
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extensions
{
	[RequireComponent (typeof(ScrollRect))]
	[AddComponentMenu("UI/Extensions/Horizontal Scroll Snap")]
	public class HorizontalScrollSnap : MonoBehaviour,
	IBeginDragHandler, IEndDragHandler, IDragHandler
	{
        [Tooltip("the container the screens or pages belong to")]
        public Transform ScreensContainer;

        public float ItemWidth = 400.0f;

        [Tooltip("how many screens or pages are there within the content")]
        private int Screens = 1;

        [Tooltip("which screen or page to start on (starting at 1 for you designers)")]
        public int StartingScreen;

		public float ScrollThreshold = 1f;

		private System.Collections.Generic.List<Vector3> _positions;
		private ScrollRect _scroll_rect;		

		Vector3 _lerp_target;
		bool _lerp;

        private Vector3 m_StartDragPos;

		// Use this for initialization
		void Start () 
		{			
			_scroll_rect = gameObject.GetComponent<ScrollRect> ();
			// Inertia is off so the ScrollRect does not keep moving the content while Update eases
			// it to the snap target.
			_scroll_rect.inertia = false;

			_lerp = false;

			Screens = ScreensContainer.transform.childCount;

			_positions = new System.Collections.Generic.List<Vector3>();
			if(Screens > 0)
			{
				for( int i = 0; i < Screens; ++i )
				{
					// Visits pages 0 to Screens-1: with 3 screens the normalized positions are 0,
					// 0.5 and 1. Max(1, ...) avoids dividing by zero when there is a single
					// screen.
					_scroll_rect.horizontalNormalizedPosition = i * 1f / Mathf.Max(1, Screens - 1); 
					_positions.Add(ScreensContainer.localPosition);
				} 
			}

			_scroll_rect.horizontalNormalizedPosition = (StartingScreen * 1f)/ Mathf.Max(1, Screens-1);
		}

		public void UpdateStartIndex()
		{
			// Dividing by a float keeps the fraction, so StartingScreen 1 with 3 children gives
			// 0.5.
			gameObject.GetComponent<ScrollRect>().horizontalNormalizedPosition = StartingScreen / Mathf.Max(1f,(ScreensContainer.transform.childCount - 1));
		}

		void Update()
		{
			if (_lerp) 
			{
				// Each frame covers 10 * deltaTime of the remaining distance, about a sixth at 60
				// fps. The snap ends once it is within 0.001 units.
				ScreensContainer.localPosition = Vector3.Lerp(ScreensContainer.localPosition, _lerp_target, 10 * Time.deltaTime);
				if (Vector3.Distance(ScreensContainer.localPosition, _lerp_target) < 0.001f )
				{
					_lerp = false;
				}	
			}		
		}

		/// <summary>
		/// Get the current page the scroller is on
		/// </summary>
		private int CurrentIndex
		{
			get
			{
				if (_scroll_rect != null)
				{
					// Truncates: with 3 screens, a normalized position of 0.74 gives 1.48, so
					// index 1. Returns 0 until Start has set _scroll_rect.
					return (int)(_scroll_rect.horizontalNormalizedPosition * (Screens-1));
				}
				else
				{
					return 0;
				}	
			}
		}


		public void OnBeginDrag(UnityEngine.EventSystems.PointerEventData eventData)
        {
            m_StartDragPos = ScreensContainer.localPosition;
        }

        public void OnEndDrag(UnityEngine.EventSystems.PointerEventData eventData)
        {
            if (_scroll_rect.horizontal)
            {
                _lerp = true;
                // A positive x shift beyond the threshold calls GoToNext, and a negative one calls
                // GoToPrevious. With threshold 1, a 50-unit shift to the right picks GoToNext.
                if (ScreensContainer.localPosition.x - m_StartDragPos.x > ScrollThreshold)
                {
                    GoToNext();
                }
                else if (ScreensContainer.localPosition.x - m_StartDragPos.x < -ScrollThreshold)
                {
                    GoToPrevious();
                }
                else
                {
                    _lerp_target = FindClosestFrom(ScreensContainer.localPosition, _positions);
                }
            }
        }

		public void OnDrag(UnityEngine.EventSystems.PointerEventData eventData)
		{
			// Any drag movement cancels a running snap so the container follows the pointer.
			_lerp = false;
		}

		/// <summary>
		/// Go to the next screen or page
		/// </summary>
		public void GoToNext()
		{			
			if(CurrentIndex >= 0)
			{
				_lerp = true;
				// The target is the recorded position nearest to one ItemWidth away from where the
				// drag began, so ItemWidth should roughly match the page spacing.
				_lerp_target = FindClosestFrom(m_StartDragPos + new Vector3(ItemWidth, 0, 0), _positions);
			}
		}

		/// <summary>
		/// Go to the previous screen or page
		/// </summary>
		public void GoToPrevious()
		{			
			if(CurrentIndex < Screens - 1)
			{
				_lerp = true;
				_lerp_target = FindClosestFrom(m_StartDragPos - new Vector3(ItemWidth, 0, 0), _positions);
			}
			else
			{
				_lerp_target = FindClosestFrom(ScreensContainer.localPosition, _positions);
			}
		}

		/// <summary>
		/// Find the closest position to a reference
		/// </summary>
		private Vector3 FindClosestFrom(Vector3 start, System.Collections.Generic.List<Vector3> positions)
		{
			Vector3 closest = Vector3.zero;
			float distance = Mathf.Infinity;

			// A missing or empty list is rebuilt by Start, which also moves the scroll to
			// StartingScreen. The search then runs over the _positions field.
			if (_positions == null)
			{
				Start();
			}
			else if (_positions.Count == 0)
			{
				Start();
			}
			

			foreach (Vector3 position in _positions) 
			{
				// Keeps the first position with the smallest distance. With an empty list,
				// Vector3.zero is returned.
				if (Vector3.Distance(start, position) < distance)
				{
					distance = Vector3.Distance(start,position);
					closest = position;
				}
			}
			return closest;
		}
	}
}
