/*
 * Resolves a type name, first through Type.GetType and then by a case-insensitive search of every
 * loaded assembly. Returns null when nothing matches.
 */
using System;

public static class TypeUtils
{
    public static Type GetType(string typeName)
    {
        var type = Type.GetType(typeName);

        if (type != null) return type;

        // Drops the assembly part of a qualified name, so Foo.Bar, MyLib becomes Foo.Bar, because
        // Assembly.GetType takes only the type name.
        var formatedTypeName = typeName.Contains(",") ? typeName.Substring(0, typeName.IndexOf(',')) : typeName;

        var curAssemblies = AppDomain.CurrentDomain.GetAssemblies();
        foreach (var curAssembly in curAssemblies)
        {
            if (curAssembly == null) continue;

            type = curAssembly.GetType(formatedTypeName, false, true);
            if (type != null) return type;
        }

        return type;
    }
}
