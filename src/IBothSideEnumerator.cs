/*
 * Gives option controls a cursor that steps forward and back through a fixed list of int values,
 * limited to a movable window. IntBothSideEnumerator keeps its own copy of the values and tracks
 * three positions in it: the window's first, its last and the current one. Setting min or max
 * moves one window edge and pulls the other edge and the current position along when needed, so
 * after any call the current position stays inside the window. The indexer, currentPos and Count
 * count within the window, while current, min and max are values.
 */
using System;

namespace alrato
{
    /// <summary>
    /// Types whose values an options drop-down can step through (see PreferencesEnumerator, QualityOptionsDropDown).
    /// </summary>
    public enum BothSideEnumAvailableEnums
    {
        QualityType,
        AntiAliasingType,
        VSyncType,
        Bool,
        Int
    }

    /// <summary>
    /// Bounded cursor over an ordered list of int values that moves both ways.
    /// </summary>
    public interface IBothSideEnumerator
    {
        bool MoveNext();
        bool MovePrevious();
        string GetName(int value);
        int this[int index] { get; }
        int min { get; set; }
        int max { get; set; }
        int current { get; set; }
        int currentPos { get; set; }
        int Count { get; }
        bool hasNext { get; }
        bool hasPrevious { get; }
    }

    /// <summary>
    /// Two-way cursor over the ints from min to max, or over a given list of ints; a value is named by its number.
    /// </summary>
    public class IntBothSideEnumerator : IBothSideEnumerator
    {
        private int[] m_pValues;
        private int m_pMinPos;
        private int m_pMaxPos;
        private int m_pCurPos;

        /// <summary>
        /// Reversed bounds are swapped, so (3, 1) gives the values 1, 2, 3; the window starts as
        /// the whole range, with the current value at its first.
        /// </summary>
        public IntBothSideEnumerator(int min, int max)
        {
            if (min > max)
            {
                int tempInt = max;
                max = min;
                min = tempInt;
            }
            m_pValues = new int[max - min + 1];
            for (int counter = 0; counter < m_pValues.Length; counter++)
            {
                m_pValues[counter] = min + counter;
            }
            m_pMaxPos = m_pValues.Length - 1;
        }

        /// <summary>
        /// The list is copied, so later changes to the caller's array don't move the cursor; a null
        /// or empty list throws because the cursor needs a value to stand on.
        /// </summary>
        public IntBothSideEnumerator(int[] values)
        {
            if (values == null || values.Length == 0)
            {
                throw new ArgumentException("At least 1 possible value is needed");
            }
            m_pValues = (int[])values.Clone();
            m_pMaxPos = m_pValues.Length - 1;
        }

        /// <summary>
        /// At the window's last position it returns false and stays there instead of wrapping
        /// around.
        /// </summary>
        public bool MoveNext()
        {
            if (m_pCurPos >= m_pMaxPos)
            {
                return false;
            }
            m_pCurPos++;
            return true;
        }

        public bool MovePrevious()
        {
            if (m_pCurPos <= m_pMinPos)
            {
                return false;
            }
            m_pCurPos--;
            return true;
        }

        public string GetName(int value)
        {
            return value.ToString();
        }

        /// <summary>
        /// Index 0 is the window's first value: over 1..5 with min set to 4, this[0] is 4.
        /// </summary>
        public int this[int index]
        {
            get { return m_pValues[m_pMinPos + index]; }
        }

        public int min
        {
            get { return m_pValues[m_pMinPos]; }
            // A value not in the list is ignored, and with duplicates the first match wins. Over
            // 1..5 with max at 2, setting min to 4 moves both max and current up to 4.
            set
            {
                int pos = Array.IndexOf(m_pValues, value);
                if (pos < 0)
                {
                    return;
                }
                m_pMinPos = pos;
                if (m_pMaxPos < m_pMinPos)
                {
                    m_pMaxPos = m_pMinPos;
                }
                if (m_pCurPos < m_pMinPos)
                {
                    m_pCurPos = m_pMinPos;
                }
            }
        }

        public int max
        {
            get { return m_pValues[m_pMaxPos]; }
            set
            {
                int pos = Array.IndexOf(m_pValues, value);
                if (pos < 0)
                {
                    return;
                }
                m_pMaxPos = pos;
                if (m_pMinPos > m_pMaxPos)
                {
                    m_pMinPos = m_pMaxPos;
                }
                if (m_pCurPos > m_pMaxPos)
                {
                    m_pCurPos = m_pMaxPos;
                }
            }
        }

        public int current
        {
            get { return m_pValues[m_pCurPos]; }
            // Only the window is searched, so a value outside it or not in the list leaves the
            // position unchanged.
            set
            {
                for (int counter = m_pMinPos; counter <= m_pMaxPos; counter++)
                {
                    if (m_pValues[counter] == value)
                    {
                        m_pCurPos = counter;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Over 1..5 with min 3 and current 4, currentPos is 1; a position outside 0..Count-1 is
        /// ignored.
        /// </summary>
        public int currentPos
        {
            get { return m_pCurPos - m_pMinPos; }
            set
            {
                int tempPos = value + m_pMinPos;
                if (tempPos < m_pMinPos || m_pMaxPos < tempPos)
                {
                    return;
                }
                m_pCurPos = tempPos;
            }
        }

        public int Count { get { return m_pMaxPos - m_pMinPos + 1; } }
        public bool hasNext { get { return m_pCurPos < m_pMaxPos; } }
        public bool hasPrevious { get { return m_pCurPos > m_pMinPos; } }
    }
}
