// Stand-in for JSONObject, a JSON tree reader; the parsing is LitJson's.
using System.Collections.Generic;
using LitJson;

public class JSONObject
{
    private readonly JsonData data;

    public JSONObject(string json) : this(JsonMapper.ToObject(json))
    {
    }

    private JSONObject(JsonData data)
    {
        this.data = data;
    }

    // The member named key, or null when there is none.
    public JSONObject this[string key]
    {
        get
        {
            if (data == null || !data.IsObject || !data.ContainsKey(key))
            {
                return null;
            }
            return new JSONObject(data[key]);
        }
    }

    public float n
    {
        get
        {
            if (data == null)
            {
                return 0f;
            }
            if (data.IsDouble)
            {
                return (float)(double)data;
            }
            if (data.IsInt)
            {
                return (int)data;
            }
            if (data.IsLong)
            {
                return (long)data;
            }
            return 0f;
        }
    }

    public string str
    {
        get { return data != null && data.IsString ? (string)data : null; }
    }

    // The elements of an array, or the values of an object.
    public List<JSONObject> list
    {
        // Built anew on each read, so adding to or removing from the returned list never reaches
        // the tree, unlike the JSONObject library, where list is a stored field.
        get
        {
            List<JSONObject> items = new List<JSONObject>();
            if (data != null && data.IsArray)
            {
                for (int i = 0; i < data.Count; i++)
                {
                    items.Add(new JSONObject(data[i]));
                }
            }
            else if (data != null && data.IsObject)
            {
                foreach (string key in data.Keys)
                {
                    items.Add(new JSONObject(data[key]));
                }
            }
            return items;
        }
    }
}
