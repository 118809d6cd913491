/*
 * Drives an integer stepper with previous and next buttons and an optional text input and label
 * that show the value. The current setter clamps into [min, max], writes the value to the label
 * and input, sets the previous button disabled exactly at min and the next button disabled exactly
 * at max, and raises OnChange. The min and max setters keep min no greater than max and pull
 * current back into range. With hold enabled, SetPrev and SetNext start a coroutine that steps
 * once at once, then repeats at a shrinking interval with a growing step until Release or a bound
 * stops it. Text typed into the input is parsed back into current.
 */
using UnityEngine;

namespace alrato
{
    public class UILRSelector : MonoBehaviour
    {
        /// <summary>
        /// The hold interval starts at 0.8 s, is multiplied by 0.85 after each repeat, and is held
        /// at 0.04 s at the lowest.
        /// </summary>
        private const float CHANGE_TIME_DEFAULT = 0.8f;
        private const float CHANGE_TIME_MULTIPLIER = 0.85f;
        private const float CHANGE_TIME_MINIMUM = 0.04f;

        [SerializeField] private int m_pMin;
        [SerializeField] private int m_pMax;
        private int m_pCurrent;

        [SerializeField] private bool m_pIncreaseOnHold;

        [SerializeField] private UIButton m_pBtnPrevious;
        [SerializeField] private UIButton m_pBtnNext;
        [SerializeField] private UIInput m_pInputField;
        [SerializeField] private UILabel m_pLabel;

        /// <summary>
        /// Guards SetPrevNext against running twice and is its loop condition; Release clears it.
        /// </summary>
        private bool m_pBtnPressed;
        private bool m_pIsBtnNext;

        /// <summary>
        /// Raised whenever current is assigned a raw value different from the stored one, even if
        /// clamping then leaves the same value, e.g. setting 12 when current is already at a max of
        /// 10.
        /// </summary>
        public event EventDelegate.Callback OnChange;

        public int min
        {
            get
            {
                return m_pMin;
            }
            set
            {
                // Raising min above max drags max up to it.
                if (m_pMin == value)
                {
                    return;
                }
                m_pMin = value;
                if (m_pMin > m_pMax)
                {
                    m_pMax = m_pMin;
                }
                // A current below the new min goes through the current setter, which also updates
                // the buttons; otherwise only the previous button is flipped, when it is enabled
                // at min or disabled above it.
                if (m_pMin > current)
                {
                    current = m_pMin;
                }
                else if (m_pBtnPrevious != null && ((current == m_pMin) == m_pBtnPrevious.isEnabled))
                {
                    UITools.SetButtonState(m_pBtnPrevious, !m_pBtnPrevious.isEnabled);
                }
            }
        }

        public int max
        {
            get
            {
                return m_pMax;
            }
            set
            {
                // Mirrors the min setter: lowering max below min drags min down, and current is
                // pulled down or the next button is flipped to match.
                if (m_pMax == value)
                {
                    return;
                }
                m_pMax = value;
                if (m_pMax < m_pMin)
                {
                    m_pMin = m_pMax;
                }
                if (m_pMax < current)
                {
                    current = m_pMax;
                }
                else if (m_pBtnNext != null && ((current == m_pMax) == m_pBtnNext.isEnabled))
                {
                    UITools.SetButtonState(m_pBtnNext, !m_pBtnNext.isEnabled);
                }
            }
        }

        public int current
        {	
            get 
            {
                return m_pCurrent;
            }
            set 
            {
                // The check compares the raw value before clamping.
                if (m_pCurrent == value)
                {
                    return;
                }
                
                m_pCurrent = value;

                // With min 1 and max 10, assigning 15 stores 10.
                if (min > m_pCurrent)
                {
                    m_pCurrent = min;
                }
                else if (m_pCurrent > max)
                {
                    m_pCurrent = max;
                }

                if (m_pLabel != null)
                {
                    m_pLabel.text = m_pCurrent.ToString();
                }

                // If writing the input's value triggers OnInputChange, the parsed number equals
                // m_pCurrent and the setter returns at its first check, so the round trip ends
                // there.
                if (m_pInputField != null)
                {
                    m_pInputField.value = m_pCurrent.ToString();
                }

                // The equality test is true when the button's state is wrong for the value
                // (enabled at the bound, or disabled away from it), and only then is the state
                // flipped.
                if (m_pBtnPrevious != null && ((m_pCurrent == min) == m_pBtnPrevious.isEnabled))
                {
                    UITools.SetButtonState(m_pBtnPrevious, !m_pBtnPrevious.isEnabled);
                }

                if (m_pBtnNext != null && ((m_pCurrent == max) == m_pBtnNext.isEnabled))
                {
                    UITools.SetButtonState(m_pBtnNext, !m_pBtnNext.isEnabled);
                }

                if (OnChange != null)
                {
                    OnChange();
                }
            }
        }

        /// <summary>
        /// A missing reference is logged and not fatal, and OnInputChange is subscribed only when
        /// an input exists.
        /// </summary>
        private void Awake()
        {
            if (m_pBtnPrevious == null)
            {
                Debug.LogError("Button \"Previous\" is not set in inspector!\n" + Tools.GetFullName(transform));
            }
            if (m_pBtnNext == null)
            {
                Debug.LogError("Button \"Next\" is not set in inspector!\n" + Tools.GetFullName(transform));
            }

            if (m_pInputField == null && m_pLabel == null) 
            {
                Debug.LogError("At least one UIInput either UILabel must set in inspector!\n" + Tools.GetFullName(transform));
            } 
            else if (m_pInputField != null)
            {
                m_pInputField.onChange.Add(new EventDelegate(OnInputChange));
            }
            m_pCurrent = min - 1; // so that the setter shows the minimum even when it is the field's default
            current = min;
        }

        /// <summary>
        /// Without hold, this is one step down if above min. With hold, the coroutine is started by
        /// name so that Release can stop it with StopCoroutine("SetPrevNext"), which in Unity stops
        /// only coroutines started by a string.
        /// </summary>
        public void SetPrev()
        {
            if (m_pIncreaseOnHold)
            {
                m_pIsBtnNext = false;
                StartCoroutine("SetPrevNext");
            }
            else if (current > min)
            {
                current--;
            }
        }

        public void SetNext()
        {
            if (m_pIncreaseOnHold)
            {
                m_pIsBtnNext = true;
                StartCoroutine("SetPrevNext");
            }
            else if (current < max)
            {
                current++;
            }
        }

        /// <summary>
        /// Stops the coroutine only while a press is active, so calling it again or without a press
        /// does nothing.
        /// </summary>
        public void Release()
        {
            if (m_pBtnPressed)
            {
                m_pBtnPressed = false;
                StopCoroutine("SetPrevNext");
            }
        }

        public void Enable()
        {
            SetState(true);
        }

        public void Disable()
        {
            SetState(false);
        }

        /// <summary>
        /// Puts both buttons, the input's collider and the input component into the same state,
        /// without consulting min or max.
        /// </summary>
        private void SetState(bool state)
        {
            if (m_pBtnPrevious != null)
            {
                UITools.SetButtonState(m_pBtnPrevious, state);
            }
            if (m_pBtnNext != null)
            {
                UITools.SetButtonState(m_pBtnNext, state);
            }
            if (m_pInputField != null)
            {
                if (m_pInputField.collider != null)
                {
                    m_pInputField.collider.enabled = state;
                }
                m_pInputField.enabled = state;
            }
        }

        /// <summary>
        /// Text that does not parse (letters, or an empty field) is replaced by the current value.
        /// A number is clamped by the setter, e.g. typing 99 with a max of 20 stores 20 and writes
        /// "20" back.
        /// </summary>
        private void OnInputChange()
        {
            if (m_pInputField == null)
            {
                return;
            }
            int setVal;
            if (int.TryParse(m_pInputField.value, out setVal))
            {
                current = setVal;
            }
            else
            {
                m_pInputField.value = current.ToString();
            }
        }

        /// <summary>
        /// One step happens right away, then timePassed collects frame time from
        /// CoreManager.realDeltaTime. Each time it passes the interval, one step of floor(0.5 /
        /// interval), at least 1, is taken. The step becomes 2 on the eighth repeat (0.8 × 0.85^8 ≈
        /// 0.218) and 12 once the interval reaches the 0.04 floor, on the nineteenth repeat.
        /// </summary>
        System.Collections.IEnumerator SetPrevNext()
        {
            // A second start while a press is running leaves the running coroutine in charge.
            if (m_pBtnPressed)
            {
                yield break;
            }

            m_pBtnPressed = true;
            float timeBeforeChange = CHANGE_TIME_DEFAULT;
            float timePassed = 0;

            if (m_pIsBtnNext)
            {
                if (current < max)
                {
                    current++;
                }
            }
            else if (min < current)
            {
                current--;
            }
            while (m_pBtnPressed)
            {
                if (timePassed > timeBeforeChange)
                {
                    // The remainder keeps the time left over past the interval; at most one step
                    // is taken per frame.
                    timePassed %= timeBeforeChange;

                    int val = Mathf.FloorToInt(0.5f / timeBeforeChange);
                    if (val < 1)
                    {
                        val = 1;
                    }

                    if (m_pIsBtnNext)
                    {
                        if (current < max)
                        {
                            current += val;
                        }
                        else
                        {
                            // At a bound, Release clears the flag and stops this coroutine, and
                            // the yield break ends it in any case.
                            Release();
                            yield break;
                        }
                    }
                    else if (min < current)
                    {
                        current -= val;
                    }
                    else
                    {
                        Release();
                        yield break;
                    }

                    if (timeBeforeChange > CHANGE_TIME_MINIMUM)
                    {
                        timeBeforeChange *= CHANGE_TIME_MULTIPLIER;
                    }
                    if (timeBeforeChange < CHANGE_TIME_MINIMUM)
                    {
                        timeBeforeChange = CHANGE_TIME_MINIMUM;
                    }
                }
                yield return null;
                timePassed += CoreManager.realDeltaTime;
            }
            yield break;
        }
    }
}
