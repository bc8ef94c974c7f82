// Stand-in for the Bonjour (mDNS) discovery library (see IResolvableService.cs): a service's TXT
// record, the key and value pairs it announces (such as the printer model).
using System.Collections.Generic;

namespace QUARORIO.CP.Zeroconfig
{
    /// <summary>
    /// The TXT record of a service.
    /// </summary>
    public class TxtRecord
    {
        private readonly List<TxtRecordItem> _items = new List<TxtRecordItem>();

        public int Count
        {
            get { return _items.Count; }
        }

        public void Add(string key, string value)
        {
            _items.Add(new TxtRecordItem(key, value));
        }

        public TxtRecordItem GetItemAt(int index)
        {
            return _items[index];
        }
    }

    /// <summary>
    /// One entry of a TXT record.
    /// </summary>
    public class TxtRecordItem
    {
        public TxtRecordItem(string key, string valueString)
        {
            Key = key;
            ValueString = valueString;
        }

        public string Key { get; private set; }

        public string ValueString { get; private set; }
    }
}
