/*
 * Scans an assembly's defined types and returns those whose name ends with the postfix, ignoring
 * case, and that are assignable to T, minus any listed exclusions.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Meldaza
{
	class PageEnumerationHelper
	{
		public static Type[] CollectTypesOfType<T>(Assembly assembly, string postfix, Type[] exclude = null)
		{
			var list = new List<Type>();
			foreach (var ti in assembly.DefinedTypes)
			{
				if (ti.Name.EndsWith(postfix, StringComparison.InvariantCultureIgnoreCase) && typeof(T).IsAssignableFrom(ti))
				{
					if (exclude != null)
					{
						var isExclude = false;
						// Exclusions match by type identity; a null array excludes nothing.
						for (int i = 0; i < exclude.Length; i++)
						{
							if (ti == exclude[i])
							{
								isExclude = true;
								break;
							}
						}

						if (isExclude) continue;
					}

					list.Add(ti);
				}
			}

			return list.ToArray();
		}
	}
}
