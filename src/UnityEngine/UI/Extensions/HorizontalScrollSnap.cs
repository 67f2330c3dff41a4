/*
 * Turns a horizontal ScrollRect into a paged view that snaps to whole pages. Start lays each child
 * of the content out one viewport width apart. It then records the content's local position for
 * every page by stepping the normalized scroll position, and these positions become the snap
 * targets. Update eases the content toward _lerp_target while _lerp is set, and syncs the
 * pagination toggles as it nears the target. A drag ends either in a fast swipe, which moves one
 * page from where the drag began, or in a snap to the nearest recorded position. The next and
 * previous buttons move one page from the page shown now.
 */
using System;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extensions
{
    [RequireComponent(typeof(ScrollRect))]
    [AddComponentMenu("UI/Extensions/Horizontal Scroll Snap")]
    public class HorizontalScrollSnap : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
    {
        /// <summary>
        /// The ScrollRect's content; each of its children is a page.
        /// </summary>
        private Transform _screensContainer;
        private bool _fastSwipeTimer;
        /// <summary>
        /// Counts Update frames since the drag began; it is compared with _fastSwipeTarget (30
        /// frames) to decide whether a swipe was fast.
        /// </summary>
        private int _fastSwipeCounter;
        private int _screens = 1;
        private int _startingScreen = 1;
        private System.Collections.Generic.List<Vector3> _positions;
        private ScrollRect _scroll_rect;
        private Vector3 _lerp_target;
        private bool _lerp;
        /// <summary>
        /// Right offset of the content after layout, equal to (pages − 1) × page width;
        /// CurrentScreen divides by it.
        /// </summary>
        private int _containerSize;
        /// <summary>
        /// Page index captured at drag start; the swipe commands use it instead of the live
        /// position.
        /// </summary>
        private int _currentScreen;
        private int _fastSwipeTarget = 30;
        private bool fastSwipe; //to determine if a fast swipe was performed

        [Tooltip("The gameobject that contains toggles which suggest pagination. (optional)")]
        public GameObject Pagination;
        [Tooltip("Button to go to the next page. (optional)")]
        public GameObject NextButton;
        [Tooltip("Button to go to the previous page. (optional)")]
        public GameObject PrevButton;

        public bool UseFastSwipe = true;
        /// <summary>
        /// Minimum horizontal travel, in local units, for a quick drag to count as a swipe.
        /// </summary>
        public int FastSwipeThreshold = 100;


        // Use this for initialization
        void Start()
        {
            _scroll_rect = gameObject.GetComponent<ScrollRect>();
            _screensContainer = _scroll_rect.content;

            DistributePages();

            _screens = _screensContainer.childCount;

            _lerp = false;

            _positions = new System.Collections.Generic.List<Vector3>();

            if (_screens > 0)
            {
                for (int i = 0; i < _screens; ++i)
                {
                    // Each page position is recorded by scrolling to it: with 3 pages the
                    // normalized positions are 0, 0.5 and 1.
                    _scroll_rect.horizontalNormalizedPosition = (float)i / (_screens - 1);
                    _positions.Add(_screensContainer.localPosition);
                }
            }

            // _startingScreen is 1-based, so the default of 1 opens on page 0.
            _scroll_rect.horizontalNormalizedPosition = (float)(_startingScreen - 1) / (_screens - 1);

            // Read after DistributePages has set offsetMax, so it holds the laid-out width.
            _containerSize = (int)_screensContainer.gameObject.GetComponent<RectTransform>().offsetMax.x;

            //Init
            ChangeBulletsInfo(CurrentScreen());

            if (NextButton)
                NextButton.GetComponent<Button>().onClick.AddListener(() => { NextScreen(); });

            if (PrevButton)
                PrevButton.GetComponent<Button>().onClick.AddListener(() => { PreviousScreen(); });
        }

        void Update()
        {
            if (_lerp && _screensContainer != null)
            {
                // Each frame covers a share of the remaining distance, so the motion slows near
                // the target; at 60 fps the share is 7.5/60, or 12.5%.
                _screensContainer.localPosition = Vector3.Lerp(_screensContainer.localPosition, _lerp_target, 7.5f * Time.deltaTime);
                if (Vector3.Distance(_screensContainer.localPosition, _lerp_target) < 0.005f)
                {
                    _lerp = false;
                }
                // Pagination updates once the content is within 10 units, before the snap ends at
                // 0.005.
                if (Vector3.Distance(_screensContainer.localPosition, _lerp_target) < 10f)
                {
                    ChangeBulletsInfo(CurrentScreen());
                }
            }

            if (_fastSwipeTimer)
            {
                // The count is in frames, so the 30-frame window is shorter in time at higher
                // frame rates.
                _fastSwipeCounter++;
            }
        }

        public void FirstScreen(bool animated)
        {
            if (_screens > 0)
            {
                if (animated)
                {
                    _lerp = true;
                    _lerp_target = _positions[0];
                }
                else if (_screensContainer != null)
                {
                    _lerp = false;
                    _screensContainer.localPosition = _positions[0];
                }

                ChangeBulletsInfo(0);
            }
        }

        public void NextScreen()
        {
            // Uses the live position, so a press during an animation moves from wherever the
            // content is now.
            if (CurrentScreen() < _screens - 1)
            {
                _lerp = true;
                _lerp_target = _positions[CurrentScreen() + 1];

                ChangeBulletsInfo(CurrentScreen() + 1);
            }
        }

        public void PreviousScreen()
        {
            if (CurrentScreen() > 0)
            {
                _lerp = true;
                _lerp_target = _positions[CurrentScreen() - 1];

                ChangeBulletsInfo(CurrentScreen() - 1);
            }
        }

        private void NextScreenCommand()
        {
            // Relative to the page where the drag began, so a fast swipe moves exactly one page
            // from there.
            if (_currentScreen < _screens - 1)
            {
                _lerp = true;
                _lerp_target = _positions[_currentScreen + 1];

                ChangeBulletsInfo(_currentScreen + 1);
            }
        }

        private void PrevScreenCommand()
        {
            if (_currentScreen > 0)
            {
                _lerp = true;
                _lerp_target = _positions[_currentScreen - 1];

                ChangeBulletsInfo(_currentScreen - 1);
            }
        }

        private Vector3 FindClosestFrom(Vector3 start, System.Collections.Generic.List<Vector3> positions)
        {
            Vector3 closest = Vector3.zero;
            float distance = Mathf.Infinity;

            // Returns Vector3.zero when no positions were recorded.
            foreach (Vector3 position in _positions)
            {
                if (Vector3.Distance(start, position) < distance)
                {
                    distance = Vector3.Distance(start, position);
                    closest = position;
                }
            }
            return closest;
        }

        public int CurrentScreen()
        {
            // With one page the width is 0, and that page is the only one.
            if (_containerSize == 0)
                return 0;
            float absPoz = Math.Abs(_screensContainer.gameObject.GetComponent<RectTransform>().offsetMin.x);
            absPoz = Mathf.Clamp(absPoz, 1, _containerSize - 1);
            // Example: 3 pages over a width of 1000 at offset −500 give 500/1000 × 3 = 1.5,
            // truncated to page 1. The clamp keeps a fully scrolled −1000 at 999, so the result is
            // 2, not 3.
            var result = (absPoz / _containerSize) * _screens;
            return (int)result;
        }

        private void ChangeBulletsInfo(int currentScreen)
        {
            if (Pagination)
            {
                for (int i = 0; i < Pagination.transform.childCount; i++)
                {
                    // Each Pagination child must carry a Toggle; the one whose index equals the
                    // page is switched on and the rest off.
                    Pagination.transform.GetChild(i).GetComponent<Toggle>().isOn = currentScreen == i;
                }
            }
        }

        private void DistributePages()
        {
            Vector2 pageSize = gameObject.GetComponent<RectTransform>().sizeDelta;
            int offset = 0;
            int pageWidth = (int)pageSize.x;
            int poz = 0;
            int i = 0;
            for (; i < _screensContainer.transform.childCount; i++)
            {
                var child = _screensContainer.transform.GetChild(i).gameObject;
                RectTransform childRectTransform = child.GetComponent<RectTransform>();
                // Pages sit one viewport width apart starting at 0: three pages 500 wide land at
                // 0, 500 and 1000, and the content's right offset becomes 1000.
                poz = offset + (i * pageWidth);
                childRectTransform.anchoredPosition = new Vector2(poz, 0f);
                childRectTransform.sizeDelta = new Vector2(pageSize.x, pageSize.y);
            }

            int containerWidth = poz - offset * -1;
            _screensContainer.GetComponent<RectTransform>().offsetMax = new Vector2(containerWidth, 0);
        }

        Vector3 _startPosition = new Vector3();

        public void OnBeginDrag(PointerEventData eventData)
        {
            // Stores the start position and starts the frame counter for fast-swipe detection.
            _startPosition = _screensContainer.localPosition;
            _fastSwipeCounter = 0;
            _fastSwipeTimer = true;
            _currentScreen = CurrentScreen();
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            // Re-arms OnDrag so that the next drag captures a fresh start.
            _startDrag = true;

            if (_scroll_rect.horizontal)
            {
                if (UseFastSwipe)
                {
                    fastSwipe = false;
                    _fastSwipeTimer = false;

                    // A swipe is fast only if it ended within the frame window and travelled more
                    // than FastSwipeThreshold.
                    if (_fastSwipeCounter <= _fastSwipeTarget)
                    {
                        if (Math.Abs(_startPosition.x - _screensContainer.localPosition.x) > FastSwipeThreshold)
                        {
                            fastSwipe = true;
                        }
                    }

                    if (fastSwipe)
                    {
                        // If the content moved left (start x greater than the current x), the next
                        // page is shown.
                        if (_startPosition.x - _screensContainer.localPosition.x > 0)
                        {
                            NextScreenCommand();
                        }
                        else
                        {
                            PrevScreenCommand();
                        }
                    }
                    else
                    {
                        // A slow drag snaps to whichever recorded page position is nearest.
                        _lerp = true;
                        _lerp_target = FindClosestFrom(_screensContainer.localPosition, _positions);
                    }
                }
                else
                {
                    _lerp = true;
                    _lerp_target = FindClosestFrom(_screensContainer.localPosition, _positions);
                }
            }
        }

        private bool _startDrag = true;

        public void OnDrag(PointerEventData eventData)
        {
            // Dragging cancels any easing so the content follows the pointer.
            _lerp = false;

            // The first drag event after a release captures the start state again, restarting the
            // swipe timer from that event.
            if (_startDrag)
            {
                OnBeginDrag(eventData);
                _startDrag = false;
            }
        }
    }
}
