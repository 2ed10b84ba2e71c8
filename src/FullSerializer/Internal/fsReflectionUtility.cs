/*
 * Searches a type and then each of its base classes for an implemented interface that matches a
 * given interface type. Generic interfaces are compared by their generic type definition, so
 * passing IList<> finds IList<int>. Returns the first match found, or null.
 */
using System;

namespace FullSerializer.Internal {
    public static class fsReflectionUtility 
    {
            public static Type GetInterface(Type type, Type interfaceType) {

            // Generic interfaces found on the type are compared through GetGenericTypeDefinition.
            // A constructed type such as IList<int> could therefore never match, so it is rejected
            // here instead of quietly returning null.
            if (fsPortableReflection.Resolve(interfaceType).IsGenericType && !fsPortableReflection.Resolve(interfaceType).IsGenericTypeDefinition) {
                throw new ArgumentException("GetInterface requires that if the interface type is generic, then " +
                                            "it must be the generic type definition, not a specific generic type " +
                                            "instantiation");
            }

            while (type != null) {
                var interfaces = type.GetInterfaces();
                for (int i = 0; i < interfaces.Length; ++i) {
                    if (fsPortableReflection.Resolve(interfaces[i]).IsGenericType) {
                        if (interfaceType == interfaces[i].GetGenericTypeDefinition())
                            return interfaces[i];
                    } else {
                        if (interfaceType == interfaces[i])
                            return interfaces[i];
                    }
                }

                // Moves up one level in the inheritance chain. The loop ends when BaseType is
                // null, which happens after object is checked.
                type = fsPortableReflection.Resolve(type).BaseType;
            }

            // No type in the whole chain implemented a matching interface.
            return null;
        }
    }
}
