/*
 * Converts BlockItemInfo to and from the JsonFx dictionary form with the three keys tag, x and y,
 * and throws for any other type in both directions.
 */
using System;
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

public class BlockItemInfoConverter:JsonFx.Json.JsonConverter {

    public override bool CanConvert(Type type)
    {
        return type == typeof(BlockItemInfo);
    }

    public override object ReadJson(Type type, Dictionary<string, object> values)
    {
        if (CanConvert(type))
        {
            // A missing key throws from the indexer, and the direct casts throw unless tag holds a
            // string and x and y hold boxed ints.
            return new BlockItemInfo() { tag = (string)values["tag"], x = (int)values["x"], y = (int)values["y"] };
        }
        else
        {
            throw new NotImplementedException("ReadJson error for type " + type.FullName);
        }
    }

    public override Dictionary<string, object> WriteJson(Type type, object value)
    {
        if (CanConvert(type)) {
        BlockItemInfo item = (BlockItemInfo)value;
        Dictionary<string,object> jsonOutput = new Dictionary<string, object>();
        jsonOutput.Add("tag",item.tag);
        jsonOutput.Add("x",item.x);
        jsonOutput.Add("y",item.y);
        return jsonOutput;
        }
        else
        { throw new NotImplementedException("WriteJson error for type " + type.FullName); }
    }
}
