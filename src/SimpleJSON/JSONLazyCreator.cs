namespace SimpleJSON
{
    /// <summary>
    /// What a JSONClass returns for a missing key: it compares equal to null and reads as "", 0 or
    /// false. Assigning through it (a key, an index or a value) adds the new node to its parent under
    /// that key; a parent that is itself a lazy creator attaches in turn.
    /// </summary>
    public class JSONLazyCreator : JSONNode
    {
        private JSONNode m_Node;
        private string m_Key;
        // The node made by the first write, so that later writes through this creator add to it.
        private JSONNode m_Made;

        public JSONLazyCreator(JSONNode aNode, string aKey)
        {
            m_Node = aNode;
            m_Key = aKey;
        }

        private JSONNode Make(JSONNode aNew)
        {
            if (m_Made == null || m_Made.GetType() != aNew.GetType())
            {
                m_Made = aNew;
                m_Node.Add(m_Key, aNew);
            }
            return m_Made;
        }

        public override JSONNode this[string aKey]
        {
            get { return new JSONLazyCreator(this, aKey); }
            set { Make(new JSONClass())[aKey] = value; }
        }
        public override JSONNode this[int aIndex]
        {
            get { return null; }
            set { Make(new JSONArray())[aIndex] = value; }
        }
        public override string Value
        {
            get { return ""; }
            set { Make(new JSONData(value)).Value = value; }
        }
        public override void Add(string aKey, JSONNode aItem)
        {
            Make(new JSONClass()).Add(aKey, aItem);
        }
        public override JSONArray AsArray
        {
            get { return new JSONArray(); }
        }

        public override bool Equals(object obj)
        {
            return obj == null || ReferenceEquals(this, obj);
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        public override string ToString()
        {
            return "";
        }
        public override string ToString(string aPrefix)
        {
            return "";
        }
    }
}
