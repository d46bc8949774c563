using System.Collections.Generic;

/// <summary>
/// One command for the game server: its name and the data sent with it.
/// </summary>
public class HttpRequest
{
    public string Name { get; private set; }
    public IDictionary<string, object> Data { get; private set; }

    public HttpRequest(string name, IDictionary<string, object> data)
    {
        Name = name;
        Data = data ?? new Dictionary<string, object>();
    }

    public object this[string key]
    {
        get { return Data[key]; }
        set { Data[key] = value; }
    }
}
