// Stand-in for the ReactiveUI.Fody package's weaver: the setter of each [Reactive] instance
// auto-property of a class implementing ReactiveUI.IReactiveObject becomes
// this.RaiseAndSetIfChanged(ref <Name>k__BackingField, value, "Name"). Other properties are left
// alone; static properties and classes that are no IReactiveObject are skipped.
using System.Collections.Generic;
using System.Linq;
using Fody;
using Mono.Cecil;
using Mono.Cecil.Cil;

namespace ReactiveUI.Fody
{
    public class ModuleWeaver : BaseModuleWeaver
    {
        private const string ReactiveAttributeName = "ReactiveUI.Fody.Helpers.ReactiveAttribute";
        private const string ReactiveObjectInterfaceName = "ReactiveUI.IReactiveObject";

        private MethodReference _raiseAndSetIfChanged;

        public override bool ShouldCleanReference => false;

        public override IEnumerable<string> GetAssembliesForScanning()
        {
            return Enumerable.Empty<string>();
        }

        /// <summary>
        /// Only [Reactive] setters are rewritten here. The ReactiveUI.Fody package's weaver also
        /// rewrites [ObservableAsProperty] getters to read from an ObservableAsPropertyHelper
        /// field. This stub leaves that out, and ToPropertyEx in the helpers stub instead writes
        /// each value into the auto-property's backing field.
        /// </summary>
        public override void Execute()
        {
            foreach (var type in ModuleDefinition.GetTypes().Where(t => t.IsClass).ToList())
            {
                var properties = type.Properties.Where(IsMarkedReactive).ToList();
                if (properties.Count == 0)
                {
                    continue;
                }

                var reactiveObject = FindReactiveObjectInterface(type);
                foreach (var property in properties)
                {
                    if (property.GetMethod == null ? property.SetMethod.IsStatic : property.GetMethod.IsStatic)
                    {
                        WriteDebug("[Reactive] skipped on static property " + type.FullName + "." + property.Name);
                        continue;
                    }

                    if (reactiveObject == null)
                    {
                        WriteDebug("[Reactive] skipped on " + type.FullName + "." + property.Name + ": the class is no IReactiveObject");
                        continue;
                    }

                    WeaveProperty(type, property, reactiveObject);
                }
            }
        }

        private static bool IsMarkedReactive(PropertyDefinition property)
        {
            return property.CustomAttributes.Any(a => a.AttributeType.FullName == ReactiveAttributeName);
        }

        /// <summary>The IReactiveObject definition if the type or a base type implements it, else null.</summary>
        private static TypeDefinition FindReactiveObjectInterface(TypeDefinition type)
        {
            var current = type;
            while (current != null)
            {
                foreach (var implementation in current.Interfaces)
                {
                    if (implementation.InterfaceType.FullName == ReactiveObjectInterfaceName)
                    {
                        return implementation.InterfaceType.Resolve();
                    }
                }

                current = current.BaseType?.Resolve();
            }

            return null;
        }

        private void WeaveProperty(TypeDefinition type, PropertyDefinition property, TypeDefinition reactiveObject)
        {
            var setter = property.SetMethod;
            var field = type.Fields.FirstOrDefault(f => f.Name == "<" + property.Name + ">k__BackingField");
            if (setter == null || field == null)
            {
                WriteWarning("[Reactive] needs an auto-property with a setter: " + type.FullName + "." + property.Name + " is left alone");
                return;
            }

            // Inside a generic class, `this` and the field are those of the open generic instance.
            TypeReference self = type;
            FieldReference fieldReference = field;
            if (type.HasGenericParameters)
            {
                var instance = new GenericInstanceType(type);
                foreach (var parameter in type.GenericParameters)
                {
                    instance.GenericArguments.Add(parameter);
                }

                self = instance;
                fieldReference = new FieldReference(field.Name, field.FieldType, instance);
            }

            var method = new GenericInstanceMethod(GetRaiseAndSetIfChanged(reactiveObject));
            method.GenericArguments.Add(self);
            method.GenericArguments.Add(property.PropertyType);

            var body = setter.Body;
            body.Instructions.Clear();
            body.Variables.Clear();
            body.ExceptionHandlers.Clear();
            setter.DebugInformation.SequencePoints.Clear();
            var il = body.GetILProcessor();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldflda, fieldReference);
            il.Emit(OpCodes.Ldarg_1);
            il.Emit(OpCodes.Ldstr, property.Name);
            il.Emit(OpCodes.Call, method);
            il.Emit(OpCodes.Pop);
            il.Emit(OpCodes.Ret);
            WriteDebug("[Reactive] woven: " + type.FullName + "." + property.Name);
        }

        /// <summary>IReactiveObjectExtensions.RaiseAndSetIfChanged&lt;TObj, TRet&gt;(this TObj, ref TRet, TRet, string), from ReactiveUI's own module.</summary>
        private MethodReference GetRaiseAndSetIfChanged(TypeDefinition reactiveObject)
        {
            if (_raiseAndSetIfChanged == null)
            {
                var extensions = reactiveObject.Module.GetType("ReactiveUI.IReactiveObjectExtensions");
                var definition = extensions.Methods.Single(m =>
                    m.Name == "RaiseAndSetIfChanged"
                    && m.GenericParameters.Count == 2
                    && m.Parameters.Count == 4
                    && m.Parameters[1].ParameterType.IsByReference);
                _raiseAndSetIfChanged = ModuleDefinition.ImportReference(definition);
            }

            return _raiseAndSetIfChanged;
        }
    }
}
