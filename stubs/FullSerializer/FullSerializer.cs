// Stands in for the FullSerializer library: the serializer object WrapSerializer keeps and the reflection helper.
using System;

namespace FullSerializer
{
	public class fsSerializer { }
}

namespace FullSerializer.Internal
{
	public static class fsPortableReflection
	{
		public static Type Resolve(Type type) { return type; }
	}
}
