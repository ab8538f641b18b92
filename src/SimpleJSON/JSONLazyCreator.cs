namespace SimpleJSON
{
    /// <summary>
    /// What a JSONClass returns for a missing key: it compares equal to null and reads as "", 0,
    /// false or an empty array; a key read through it is missing too.
    /// </summary>
    public class JSONLazyCreator : JSONNode
    {
        public JSONLazyCreator(JSONNode aNode, string aKey)
        {
        }

        public override JSONNode this[string aKey]
        {
            get { return new JSONLazyCreator(this, aKey); }
        }
        public override JSONArray AsArray
        {
            get { return new JSONArray(); }
        }
    }
}
