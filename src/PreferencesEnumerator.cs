/*
 * Walks back and forth through the ordered values of a boolean or one of the listed enums, and
 * maps each value to a display name. Movement is confined to a window between a lower and an upper
 * bound. The constructor picks the value list from the enum kind and resolves the optional min,
 * max and start values to array positions. Where a value is not given, it falls back to the whole
 * list and its first entry. Navigation, bound changes and indexing then work on those three
 * positions, and this[] and currentPos count from the lower bound, not from the start of the list.
 */
using System;
using System.Collections.Generic;

namespace alrato
{
    public class PreferencesEnumerator : IBothSideEnumerator
    {
        /// <summary>
        /// Holds the raw int values a type can take, in construction order; min and max are the
        /// first and last entries captured at construction and do not follow later writes through
        /// the indexer.
        /// </summary>
        private class PossibleValues
        {
            public readonly int[] m_valuesList;
            private int m_pMin;
            private int m_pMax;
            public PossibleValues(System.Type enumType)
            {
                if (enumType == typeof(bool))
                {
                    // A boolean gets its own two-entry list, 0 then 1, which the enclosing
                    // constructor may overwrite.
                    m_valuesList = new int[] { 0, 1 };
                    m_pMin = 0;
                    m_pMax = 1;
                }
                else if (enumType.IsEnum)
                {
                    // Enum.GetValues orders members by unsigned magnitude, so the first and last
                    // entries become the range the outer min and max setters check against.
                    m_valuesList = (int[])Enum.GetValues(enumType);
                    if (m_valuesList.Length == 0)
                    {
                        throw new ArgumentException("Enum must have at least 1 possible value");
                    }
                    m_pMin = m_valuesList[0];
                    m_pMax = m_valuesList[m_valuesList.Length - 1];
                }
                else
                {
                    throw new ArgumentException("enumType value must be \"System.Boolean\" type or any " +
                        "\"System.Enum\" inherited type");
                }
            }
            public bool Contains(int value)
            {
                return Extensions.Contains(m_valuesList, value);
            }
            public int min { get { return m_pMin; } }
            public int max { get { return m_pMax; } }
            public int Count { get { return m_valuesList.Length; } }
            public int this[int index]
            {
                get { return m_valuesList[index]; }
                set { m_valuesList[index] = value; }
            }
        }

        /// <summary>
        /// Maps each selectable kind to the type whose values are enumerated; a kind missing here,
        /// such as Int, which QualityOptionsDropDown gives to another enumerator, makes the
        /// constructor throw KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<BothSideEnumAvailableEnums, System.Type> acceptableTypes =
            new Dictionary<BothSideEnumAvailableEnums, System.Type>()
            {
                { BothSideEnumAvailableEnums.QualityType, typeof(QualityType) },
                { BothSideEnumAvailableEnums.AntiAliasingType, typeof(AntiAliasingType) },
                { BothSideEnumAvailableEnums.VSyncType, typeof(VSyncType) },
                { BothSideEnumAvailableEnums.Bool, typeof(bool) }
            };

        /// <summary>
        /// Display names per type, keyed by raw value; the enum tables are the static dictionaries
        /// on PreferencesLayer.
        /// </summary>
        private static readonly Dictionary<System.Type, Dictionary<int, string>> dictionaries =
            new Dictionary<System.Type, Dictionary<int, string>>()
            {
                { typeof(bool), new Dictionary<int, string>() { { 0, "False" }, { 1, "True" } }},
                { typeof(QualityType), PreferencesLayer.m_qualityTypeNames },
                { typeof(AntiAliasingType), PreferencesLayer.m_AATypeNames },
                { typeof(VSyncType), PreferencesLayer.m_VSyncTypeNames }
            };

        private System.Type m_pUsedType;
        private PossibleValues m_pPossibleValues;
        /// <summary>
        /// -1 marks a position not yet resolved; the constructor replaces every -1 before
        /// returning.
        /// </summary>
        private int m_pMinPos = -1;
        private int m_pMaxPos = -1;
        private int m_pCurPos = -1;
        public PreferencesEnumerator(BothSideEnumAvailableEnums usedEnum, int min = -1, int max = -1,
            int startValue = -1)
        {
            m_pUsedType = acceptableTypes[usedEnum];
            m_pPossibleValues = new PossibleValues(m_pUsedType);
            if (m_pUsedType == typeof(bool))
            {
                // For a boolean, the given bounds replace the stored values themselves after being
                // put in ascending order. Example: min 0 and max -1 keeps {0, 1}, since the second
                // entry becomes 0 + 1; min 1 and max -1 gives {1, 2}.
                if (min > -1 && max > -1 && min > max)
                {
                    int tempInt = max;
                    max = min;
                    min = tempInt;
                }
                if (min > -1)
                {
                    m_pPossibleValues[0] = min;
                }
                if (max > -1)
                {
                    m_pPossibleValues[1] = max;
                }
                else
                {
                    m_pPossibleValues[1] = m_pPossibleValues[0] + 1;
                }
            }
            // The arguments are values, not positions, so one scan looks up all three and stops
            // once each is found; a value absent from the list leaves its position at -1.
            if (min != -1 || max != -1 || startValue != -1)
            {
                for (int counter = 0; counter < m_pPossibleValues.Count; counter++)
                {
                    if (m_pPossibleValues[counter] == min)
                    {
                        m_pMinPos = counter;
                    }
                    if (m_pPossibleValues[counter] == max)
                    {
                        m_pMaxPos = counter;
                    }
                    if (m_pPossibleValues[counter] == startValue)
                    {
                        m_pCurPos = counter;
                    }
                    if (m_pMinPos != -1 && m_pMaxPos != -1 && m_pCurPos != -1)
                    {
                        break;
                    }
                }
            }
            // Unresolved bounds default to the whole list and are then put in order. Example with
            // values {0, 2, 4, 8}, min 2, max 8 and no start: positions 1 and 3, current falls
            // back to 1, Count is 3 and this[0] is 2.
            if (m_pMinPos == -1)
            {
                m_pMinPos = 0;
            }
            if (m_pMaxPos == -1)
            {
                m_pMaxPos = m_pPossibleValues.Count - 1;
            }
            if (m_pMinPos > m_pMaxPos)
            {
                int tempInt = m_pMaxPos;
                m_pMaxPos = m_pMinPos;
                m_pMinPos = tempInt;
            }
            if (m_pCurPos == -1)
            {
                m_pCurPos = m_pMinPos;
            }
        }
        public bool MoveNext()
        {
            // At the upper bound the position stays put and false is returned; MovePrevious does
            // the same at the lower bound.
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
        /// <summary>
        /// Keyed by value, not position, so callers pass the result of this[] or current.
        /// </summary>
        public string GetName(int value)
        {
            return dictionaries[m_pUsedType][value];
        }
        /// <summary>
        /// Index 0 is the value at the lower bound, not the first value in the list.
        /// </summary>
        public int this[int index]
        {
            get { return m_pPossibleValues[m_pMinPos + index]; }
        }
        public System.Type usedType
        {
            get { return m_pUsedType; }
        }
        public int min
        {
            get { return m_pPossibleValues[m_pMinPos]; }
            set
            {
                // A value outside the stored first-to-last range, or not in the list, leaves the
                // bounds unchanged. A match moves the lower bound and drags max and current up, so
                // neither sits below it.
                if (m_pPossibleValues.Count == 0 || value < m_pPossibleValues.min ||
                    m_pPossibleValues.max < value)
                {
                    return;
                }
                for (int counter = 0; counter < m_pPossibleValues.Count; counter++)
                {
                    if (value == m_pPossibleValues[counter])
                    {
                        m_pMinPos = counter;
                        if (m_pMaxPos < m_pMinPos)
                        {
                            m_pMaxPos = m_pMinPos;
                        }
                        if (m_pCurPos < m_pMinPos)
                        {
                            m_pCurPos = m_pMinPos;
                        }
                        break;
                    }
                }
            }
        }
        public int max
        {
            get { return m_pPossibleValues[m_pMaxPos]; }
            // Mirror of the min setter: the upper bound moves and pulls min and current down if
            // they lie beyond it.
            set
            {
                if (m_pPossibleValues.Count == 0 || value < m_pPossibleValues.min ||
                    m_pPossibleValues.max < value)
                {
                    return;
                }
                for (int counter = 0; counter < m_pPossibleValues.Count; counter++)
                {
                    if (value == m_pPossibleValues[counter])
                    {
                        m_pMaxPos = counter;
                        if (m_pMinPos > m_pMaxPos)
                        {
                            m_pMinPos = m_pMaxPos;
                        }
                        if (m_pCurPos > m_pMaxPos)
                        {
                            m_pCurPos = m_pMaxPos;
                        }
                        break;
                    }
                }
            }
        }
        public int current
        {
            get { return m_pPossibleValues[m_pCurPos]; }
            set
            {
                // Only positions inside the window are searched; a value outside it or absent is
                // ignored without error.
                for (int counter = m_pMinPos; counter <= m_pMaxPos; counter++)
                {
                    if (m_pPossibleValues[counter] == value)
                    {
                        m_pCurPos = counter;
                        break;
                    }
                }
            }
        }
        public int currentPos
        {
            get { return m_pCurPos - m_pMinPos; }
            // Takes a position relative to the lower bound; with min at position 1, a value of 2
            // selects absolute position 3. Unchanged or out-of-window positions are ignored.
            set
            {
                int tempPos = value + m_pMinPos;
                if (tempPos == m_pCurPos || tempPos < m_pMinPos || m_pMaxPos < tempPos)
                {
                    return;
                }
                m_pCurPos = tempPos;
            }
        }
        /// <summary>
        /// Size of the window, counting both bounds.
        /// </summary>
        public int Count { get { return m_pMaxPos - m_pMinPos + 1; } }
        public bool hasNext { get { return m_pCurPos < m_pMaxPos; } }
        public bool hasPrevious { get { return m_pCurPos > m_pMinPos; } }
    }
}
