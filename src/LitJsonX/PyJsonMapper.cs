/*
 * Deserializes JSON into T after Web.ConvertToDotNet renames properties and drops hidden ones.
 */
using UnityEngine;
using LitJson;

namespace LitJsonX
{
	public static class PyJsonMapper
	{
		public static T ToObject<T>(string json)
		{
			return JsonMapper.ToObject<T>(Web.ConvertToDotNet(json));
			
		}
	}
}
