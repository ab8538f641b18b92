/*
 * Holds a JSON array as a list of nodes kept in the order added. The parser fills it through Add,
 * and readers index it or enumerate it with foreach.
 */
using System.Collections;
using System.Collections.Generic;

namespace SimpleJSON
{
    public class JSONArray : JSONNode, IEnumerable
    {
        private List<JSONNode> m_List = new List<JSONNode>();

        public override JSONNode this[int aIndex]
        {
            get
            {
                // An index outside 0..Count-1 gives null instead of throwing, so a read past the
                // end can be checked against null.
                if (aIndex < 0 || aIndex >= m_List.Count)
                    return null;
                return m_List[aIndex];
            }
        }
        public override int Count
        {
            get { return m_List.Count; }
        }

        // The key is ignored: arrays only append.
        public override void Add(string aKey, JSONNode aItem)
        {
            m_List.Add(aItem);
        }
        public IEnumerator GetEnumerator()
        {
            return m_List.GetEnumerator();
        }
    }
}
