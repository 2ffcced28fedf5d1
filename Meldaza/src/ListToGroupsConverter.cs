/*
 * Splits any enumerable into consecutive groups whose size comes from the converter parameter,
 * wraps each group's object array in a GroupWrapper and returns them in a Collection. A missing,
 * unparsable or non-positive size returns the value unchanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using Xamarin.Forms;

namespace Meldaza
{
    public class ListToGroupsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var groupSize = 0;
            if (parameter is int i)
            {
                groupSize = i;
            }
            else if (parameter is string s)
            {
                int.TryParse(s, out groupSize);
            }

            if (groupSize > 0 && value is IEnumerable elements)
            {
                return GetElements(groupSize, elements);
            }
            else
            {
                return value;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Walks the sequence once, starting a fresh array for each group and adding it as soon as
        /// it is full; the modulo resets the counter to 0. Example: seven elements with size 3 give
        /// groups of 3, 3 and 1.
        /// </summary>
        Collection<object> GetElements(int groupSize, IEnumerable elements)
        {
            var result = new Collection<object>();
            var numberOfElementsInArray = 0;
            object[] groupArray = null;

            foreach (var element in elements)
            {
                if (numberOfElementsInArray == 0)
                {
                    groupArray = new object[groupSize];
                }

                groupArray[numberOfElementsInArray] = element;
                numberOfElementsInArray = (numberOfElementsInArray + 1) % groupSize;

                if (numberOfElementsInArray == 0)
                {
                    result.Add(new GroupWrapper<object[]>(groupArray));
                }
            }

            // A partial final group is copied into a shorter array so that its length equals its
            // element count. An empty input yields an empty collection.
            if (numberOfElementsInArray > 0)
            {
                if (numberOfElementsInArray < groupSize)
                {
                    var smallerArray = groupArray;
                    groupArray = new object[numberOfElementsInArray];
                    Array.Copy(smallerArray, groupArray, numberOfElementsInArray);
                }
                result.Add(new GroupWrapper<object[]>(groupArray));
            }
            return result;
        }
    }
}
