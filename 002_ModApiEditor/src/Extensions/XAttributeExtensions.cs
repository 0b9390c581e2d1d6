/*
 * Parses an XML attribute written as three comma-separated numbers, such as "1, 2.5, -3", into a
 * Vector3 using invariant culture. A missing attribute or any other part count gives null.
 */
using System.Globalization;
using System.Xml.Linq;
using UnityEngine;

namespace ModApi.Editor.Extensions
{
	public static class XAttributeExtensions
	{
		public static Vector3? ToVector3(this XAttribute attribute)
		{
			if (attribute != null)
			{
				string[] values = attribute.Value.Split(',');
				if (values.Length == 3)
				{
					return new Vector3(float.Parse(values[0].Trim(), CultureInfo.InvariantCulture), float.Parse(values[1].Trim(), CultureInfo.InvariantCulture), float.Parse(values[2].Trim(), CultureInfo.InvariantCulture));
				}
			}

			return null;
		}
	}
}
