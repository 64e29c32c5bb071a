// Stand-in for MonoMod: Hook records a delegate for a method, and the stand-in game's hooked
// methods run through the recorded ones (Hook.Run); ILHook edits a method's IL with Mono.Cecil and
// installs the result with Harmony; ILContext and ILCursor hold what the mod's IL edit calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.ExceptionServices;
using HarmonyLib;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Code = Mono.Cecil.Cil.Code;
using MonoMod.Cil;

namespace MonoMod.RuntimeDetour
{
    public class Hook
    {
        static readonly Dictionary<MethodBase, List<Delegate>> recorded = new();

        /// <summary>
        /// Only records the delegate; MonoMod detours the method at once, while here only code that
        /// goes through Hook.Run calls it.
        /// </summary>
        public Hook(MethodBase from, Delegate to)
        {
            if (!recorded.TryGetValue(from, out var hooks)) recorded[from] = hooks = new();
            hooks.Add(to);
        }

        internal static MethodBase Method(Type type, string name) => name == "ctor" ? type.GetConstructors()[0] : type.GetMethod(name);
        internal static void Add(Type type, string name, Delegate to) => _ = new Hook(Method(type, name), to);
        internal static void Remove(Type type, string name, Delegate to) => recorded.GetValueOrDefault(Method(type, name))?.Remove(to);

        /// <summary>
        /// Runs a hooked method: the latest hook first, each given the next as orig; the last orig is the body.
        /// </summary>
        internal static object Run(MethodBase method, Delegate body, params object[] args)
        {
            Delegate[] hooks = recorded.GetValueOrDefault(method)?.ToArray() ?? [];
            return Call(hooks, hooks.Length - 1, body, args);
        }

        static object Call(Delegate[] hooks, int i, Delegate body, object[] args)
        {
            if (i < 0) return Invoke(body, args);
            Type origType = hooks[i].GetType().GetMethod("Invoke").GetParameters()[0].ParameterType;
            return Invoke(hooks[i], [Orig(origType, a => Call(hooks, i - 1, body, a)), .. args]);
        }

        // Makes a delegate of the orig type whose arguments go on to the next in line; built once a type.
        static readonly Dictionary<Type, Func<Func<object[], object>, Delegate>> origMakers = new();

        static Delegate Orig(Type type, Func<object[], object> next)
        {
            if (!origMakers.TryGetValue(type, out var make))
            {
                MethodInfo invoke = type.GetMethod("Invoke");
                var ps = invoke.GetParameters().Select(p => Expression.Parameter(p.ParameterType)).ToArray();
                var nextParam = Expression.Parameter(typeof(Func<object[], object>));
                Expression call = Expression.Invoke(nextParam, Expression.NewArrayInit(typeof(object), ps.Select(p => Expression.Convert(p, typeof(object)))));
                var orig = Expression.Lambda(type, invoke.ReturnType == typeof(void) ? call : Expression.Convert(call, invoke.ReturnType), ps);
                origMakers[type] = make = Expression.Lambda<Func<Func<object[], object>, Delegate>>(orig, nextParam).Compile();
            }
            return make(next);
        }

        static object Invoke(Delegate d, object[] args)
        {
            try { return d.DynamicInvoke(args); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Throw(e.InnerException); throw; }
        }
    }

    public class ILHook
    {
        static readonly Dictionary<MethodBase, ILContext> edits = new();

        /// <summary>
        /// MonoMod applies the edited body with its own detour; this stub instead replays the
        /// edited list to Harmony as a transpiler.
        /// </summary>
        public ILHook(MethodBase from, ILContext.Manipulator manipulator)
        {
            var module = ModuleDefinition.ReadModule(from.Module.Assembly.Location);
            var il = new ILContext((MethodDefinition)module.LookupToken(from.MetadataToken));
            manipulator(il);
            edits[from] = il;
            new Harmony("MonoMod.ILHook").Patch(from, transpiler: new HarmonyMethod(typeof(ILHook).GetMethod(nameof(Transpile), BindingFlags.NonPublic | BindingFlags.Static)));
        }

        // Harmony hands in one CodeInstruction for each instruction Cecil read; added ones are swapped in.
        static IEnumerable<CodeInstruction> Transpile(IEnumerable<CodeInstruction> instructions, MethodBase original)
        {
            ILContext il = edits[original];
            var given = instructions.ToList();
            CodeInstruction Of(Instruction i) => il.added.TryGetValue(i, out var a) ? a : given[il.original.IndexOf(i)];
            foreach (Instruction i in il.Instrs)
            {
                if (il.takesLabels.TryGetValue(i, out var next))
                {
                    Of(i).labels.AddRange(Of(next).labels);
                    Of(next).labels.Clear();
                }
                yield return Of(i);
            }
        }
    }
}

namespace MonoMod.Cil
{
    public enum MoveType { Before, AfterLabel, After }

    public class ILContext
    {
        public delegate void Manipulator(ILContext il);
        public readonly List<Instruction> Instrs;
        internal readonly List<Instruction> original;
        internal readonly Dictionary<Instruction, CodeInstruction> added = new();
        internal readonly Dictionary<Instruction, Instruction> takesLabels = new();

        public ILContext(MethodDefinition method)
        {
            original = method.Body.Instructions.ToList();
            Instrs = original.ToList();
        }
    }

    public class ILCursor
    {
        readonly ILContext context;
        int index;
        bool afterLabels;

        public ILCursor(ILContext context) => this.context = context;

        public bool TryGotoNext(MoveType moveType, params Func<Instruction, bool>[] predicates)
        {
            var instrs = context.Instrs;
            for (int i = index; i + predicates.Length <= instrs.Count; i++)
            {
                if (!Enumerable.Range(0, predicates.Length).All(k => predicates[k](instrs[i + k]))) continue;
                index = moveType == MoveType.After ? i + predicates.Length : i;
                afterLabels = moveType == MoveType.AfterLabel;
                return true;
            }
            return false;
        }

        /// <summary>What is emitted next takes over the labels that point at the next instruction.</summary>
        public void MoveAfterLabels() => afterLabels = true;

        public ILCursor Emit(OpCode opcode, int value)
        {
            // Only ldarg can be emitted here, and any other opcode throws; MonoMod's ILCursor.Emit
            // accepts any opcode.
            if (opcode != OpCodes.Ldarg) throw new NotSupportedException(opcode.Name);
            return Insert(opcode, value, CodeInstruction.LoadArgument(value));
        }

        public ILCursor EmitDelegate<T>(T cb) where T : Delegate => Insert(OpCodes.Call, cb, CodeInstruction.CallClosure(cb));

        ILCursor Insert(OpCode opcode, object operand, CodeInstruction code)
        {
            Instruction instr = Instruction.Create(OpCodes.Nop);
            instr.OpCode = opcode;
            instr.Operand = operand;
            if (afterLabels && index < context.Instrs.Count) context.takesLabels[instr] = context.Instrs[index];
            context.added[instr] = code;
            context.Instrs.Insert(index++, instr);
            return this;
        }
    }

    public static class ILPatternMatchingExt
    {
        public static bool MatchLdarg(this Instruction instr, int index) => instr.OpCode.Code switch
        {
            Code.Ldarg_0 or Code.Ldarg_1 or Code.Ldarg_2 or Code.Ldarg_3 => instr.OpCode.Code - Code.Ldarg_0 == index,
            Code.Ldarg or Code.Ldarg_S => ((ParameterDefinition)instr.Operand).Sequence == index,
            _ => false,
        };

        public static bool MatchLdfld(this Instruction instr, FieldInfo field) => instr.OpCode == OpCodes.Ldfld && Refers(instr, field);
        public static bool MatchLdsfld(this Instruction instr, FieldInfo field) => instr.OpCode == OpCodes.Ldsfld && Refers(instr, field);
        public static bool MatchCallOrCallvirt(this Instruction instr, MethodBase method) => (instr.OpCode == OpCodes.Call || instr.OpCode == OpCodes.Callvirt) && Refers(instr, method);

        // Cecil names the reflection member the way it names the operand, so the two compare as text.
        static bool Refers(Instruction instr, MemberInfo member) => instr.Operand is MemberReference r && r.FullName ==
            (member is FieldInfo f ? r.Module.ImportReference(f).FullName : r.Module.ImportReference((MethodBase)member).FullName);
    }
}
