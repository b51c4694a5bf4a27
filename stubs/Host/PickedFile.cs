// Stands in for the phone's picked file: Essentials on plain .NET can't open a FileResult (its opener is internal),
// so a subclass made at run time, allowed past that check, opens the file given with `pick`.
using System.Reflection;
using System.Reflection.Emit;
using Microsoft.Maui.Storage;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class IgnoresAccessChecksToAttribute(string assemblyName) : Attribute
    {
        public string AssemblyName { get; } = assemblyName;
    }
}

namespace XOHost
{
    public static class PickedFile
    {
        static readonly ConstructorInfo ctor = Build();

        /// <summary>
        /// An empty path gives null, as MAUI's picker gives when the user cancels.
        /// </summary>
        public static FileResult Create(string path) => path == "" ? null : (FileResult)ctor.Invoke([Path.GetFullPath(path)]);
        public static Task<Stream> Open(FileBase file) => Task.FromResult<Stream>(File.OpenRead(file.FullPath));

        static ConstructorInfo Build()
        {
            var assembly = AssemblyBuilder.DefineDynamicAssembly(new AssemblyName("XOHost.PickedFile"), AssemblyBuilderAccess.Run);
            assembly.SetCustomAttribute(new CustomAttributeBuilder(
                typeof(System.Runtime.CompilerServices.IgnoresAccessChecksToAttribute).GetConstructor([typeof(string)]), [typeof(FileBase).Assembly.GetName().Name]));
            var type = assembly.DefineDynamicModule("PickedFile").DefineType("PickedFile", TypeAttributes.Public, typeof(FileResult));
            var baseCtor = typeof(FileResult).GetConstructor([typeof(string)]);
            var il = type.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, [typeof(string)]).GetILGenerator();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldarg_1);
            il.Emit(OpCodes.Call, baseCtor);
            il.Emit(OpCodes.Ret);
            var open = typeof(FileBase).GetMethod("PlatformOpenReadAsync", BindingFlags.Instance | BindingFlags.NonPublic);
            var method = type.DefineMethod(open.Name, MethodAttributes.Assembly | MethodAttributes.Virtual | MethodAttributes.HideBySig, open.ReturnType, Type.EmptyTypes);
            il = method.GetILGenerator();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Call, typeof(PickedFile).GetMethod(nameof(Open)));
            il.Emit(OpCodes.Ret);
            type.DefineMethodOverride(method, open);
            return type.CreateType().GetConstructor([typeof(string)]);
        }
    }
}
