/*
 * Pairs display text with an arbitrary payload object and a string key.
 */
using System;
namespace Bravatec.Xamarin.Shell
{
    public class DataItem
    {
        private string _displayValue;
        private object _dataObject;
        /// <summary>
        /// Every instance starts with a fresh GUID string, so keys differ between items unless one
        /// is overwritten through the setter.
        /// </summary>
        private string _key = Guid.NewGuid().ToString();

        public string DisplayValue { get => _displayValue; set => _displayValue = value; }

        public object DataObject { get => _dataObject; set => _dataObject = value; }

        public string Key { get => _key; set => _key = value; }
    }
}
