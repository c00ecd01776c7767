/*
 * Caches each query's result the first time that query is looked up. Later lookups with an equal
 * query key return the stored result without reading query.result again.
 */
using System.Collections.Generic;

namespace DallaVo.Helper {

	public static class AttributeHelper {

		private static readonly Dictionary<Reflection.IReflectionTypeQuery, Reflection.IReflectionTypeResult> reflectionTypeResultsByQuery =
			new Dictionary<Reflection.IReflectionTypeQuery, Reflection.IReflectionTypeResult>();

		public static Reflection.IReflectionTypeResult GetReflectionTypeResult(Reflection.IReflectionTypeQuery query) {
			if (!reflectionTypeResultsByQuery.TryGetValue(query, out var result)) {
				result = query.result;
				reflectionTypeResultsByQuery.Add(query, result);
			}
			return result;
		}

	}

}
