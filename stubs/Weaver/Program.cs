// Stand-in for the UNet weaver (Unity's UNetWeaver, run by the editor over every compiled script assembly): rewrites the
// compiled game assembly in place so that its networked methods behave as UNet makes them behave, while the source stays
// as written. Into each method marked
//   [ClientRpc]      if (NetworkBehaviour.WeavedRpc(this, "RpcX", new object[] { args })) return;
//   [TargetRpc]      if (NetworkBehaviour.WeavedTargetRpc(this, "TargetX", new object[] { connection, args })) return;
//   [Command]        if (NetworkBehaviour.WeavedCommand(this, "CmdX", new object[] { args })) return;
//   [ServerCallback] if (!NetworkServer.active) return default;
// The UNet stand-in sends the call to the side that must run it and skips the body here, or lets the body run (a call that
// arrived from the network, or a game run with no network at all). [SyncVar] fields are not rewritten: the stand-in compares
// them on the server each frame. A marker type keeps an assembly from being woven twice.
// Usage: Weaver <assembly.dll> [reference folder...]
using System;
using System.IO;
using System.Linq;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Mono.Cecil.Rocks;

public static class Program
{
	const string Marker = "<UNetWeaved>";
	const string Networking = "UnityEngine.Networking";

	public static int Main(string[] args)
	{
		if (args.Length < 1) { Console.Error.WriteLine("usage: Weaver <assembly.dll> [reference folder...]"); return 2; }
		string path = Path.GetFullPath(args[0]);
		var resolver = new DefaultAssemblyResolver();
		resolver.AddSearchDirectory(Path.GetDirectoryName(path));
		foreach (string folder in args.Skip(1).Where(Directory.Exists)) { resolver.AddSearchDirectory(folder); }
		string pdb = Path.ChangeExtension(path, ".pdb");
		bool symbols = File.Exists(pdb);
		int woven;
		using (var module = ModuleDefinition.ReadModule(path, new ReaderParameters { AssemblyResolver = resolver, InMemory = true, ReadSymbols = symbols }))
		{
			if (module.Types.Any(t => t.Name == Marker)) { Console.WriteLine("Weaver: " + path + " is already woven"); return 0; }
			AssemblyNameReference stubs = module.AssemblyReferences.FirstOrDefault(a => a.Name == "Stubs");
			if (stubs == null) { Console.WriteLine("Weaver: " + path + " does not use UNet"); return 0; }
			var weaver = new Weaving(module, stubs);
			woven = module.GetTypes().SelectMany(t => t.Methods).ToArray().Count(weaver.Weave);
			module.Types.Add(new TypeDefinition("", Marker, TypeAttributes.NotPublic | TypeAttributes.Abstract | TypeAttributes.Sealed, module.TypeSystem.Object));
			module.Write(path, new WriterParameters { WriteSymbols = symbols });
		}
		Console.WriteLine("Weaver: " + woven + " networked methods woven in " + path);
		return 0;
	}

	sealed class Weaving
	{
		readonly ModuleDefinition module;
		readonly MethodReference rpc, targetRpc, command, serverActive;

		public Weaving(ModuleDefinition module, AssemblyNameReference stubs)
		{
			this.module = module;
			var behaviour = new TypeReference(Networking, "NetworkBehaviour", module, stubs);
			var server = new TypeReference(Networking, "NetworkServer", module, stubs);
			rpc = HandOn(behaviour, "WeavedRpc");
			targetRpc = HandOn(behaviour, "WeavedTargetRpc");
			command = HandOn(behaviour, "WeavedCommand");
			serverActive = new MethodReference("get_active", module.TypeSystem.Boolean, server);
		}

		MethodReference HandOn(TypeReference behaviour, string name)
		{
			var method = new MethodReference(name, module.TypeSystem.Boolean, behaviour);
			method.Parameters.Add(new ParameterDefinition(behaviour));
			method.Parameters.Add(new ParameterDefinition(module.TypeSystem.String));
			method.Parameters.Add(new ParameterDefinition(new ArrayType(module.TypeSystem.Object)));
			return method;
		}

		static bool Marked(MethodDefinition method, string attribute)
		{
			return method.CustomAttributes.Any(a => a.AttributeType.Namespace == Networking && a.AttributeType.Name == attribute);
		}

		public bool Weave(MethodDefinition method)
		{
			// Static methods are passed over without a message, where Unity's UNetWeaver reports a
			// static networked method as an error.
			if (!method.HasBody || method.IsStatic) { return false; }
			// Only the attribute is checked, not the Cmd, Rpc or Target name prefix that Unity's
			// UNetWeaver requires.
			if (Marked(method, "ClientRpcAttribute")) { return HandOnCall(method, rpc); }
			if (Marked(method, "TargetRpcAttribute")) { return HandOnCall(method, targetRpc); }
			if (Marked(method, "CommandAttribute")) { return HandOnCall(method, command); }
			if (Marked(method, "ServerCallbackAttribute")) { return ServerOnly(method); }
			return false;
		}

		// if (NetworkBehaviour.WeavedX(this, "Name", new object[] { a, b... })) return;
		bool HandOnCall(MethodDefinition method, MethodReference handOn)
		{
			if (method.ReturnType.MetadataType != MetadataType.Void)
			{
				Console.Error.WriteLine("Weaver: warning: " + method.FullName + " returns a value; UNet calls of this kind return nothing, left as written");
				return false;
			}
			var code = new Collection();
			code.Add(Instruction.Create(OpCodes.Ldarg_0));
			code.Add(Instruction.Create(OpCodes.Ldstr, method.Name));
			code.Add(Instruction.Create(OpCodes.Ldc_I4, method.Parameters.Count));
			code.Add(Instruction.Create(OpCodes.Newarr, module.TypeSystem.Object));
			for (int i = 0; i < method.Parameters.Count; i++)
			{
				ParameterDefinition p = method.Parameters[i];
				code.Add(Instruction.Create(OpCodes.Dup));
				code.Add(Instruction.Create(OpCodes.Ldc_I4, i));
				code.Add(Instruction.Create(OpCodes.Ldarg, p));
				if (p.ParameterType.IsValueType || p.ParameterType.IsGenericParameter) { code.Add(Instruction.Create(OpCodes.Box, p.ParameterType)); }
				code.Add(Instruction.Create(OpCodes.Stelem_Ref));
			}
			code.Add(Instruction.Create(OpCodes.Call, handOn));
			Prepend(method, code, true);
			return true;
		}

		// if (!NetworkServer.active) return default;
		bool ServerOnly(MethodDefinition method)
		{
			var code = new Collection();
			code.Add(Instruction.Create(OpCodes.Call, serverActive));
			Prepend(method, code, false);
			return true;
		}

		// The test's result on the stack: when it equals skipWhen, the method returns at once (its default value), else the body runs.
		void Prepend(MethodDefinition method, Collection code, bool skipWhen)
		{
			MethodBody body = method.Body;
			body.SimplifyMacros();
			ILProcessor il = body.GetILProcessor();
			Instruction first = body.Instructions[0];
			code.Add(Instruction.Create(skipWhen ? OpCodes.Brfalse : OpCodes.Brtrue, first));
			TypeReference returns = method.ReturnType;
			if (returns.MetadataType != MetadataType.Void)
			{
				if (returns.IsValueType || returns.IsGenericParameter)
				{
					var value = new VariableDefinition(returns);
					body.Variables.Add(value);
					body.InitLocals = true;
					code.Add(Instruction.Create(OpCodes.Ldloca, value));
					code.Add(Instruction.Create(OpCodes.Initobj, returns));
					code.Add(Instruction.Create(OpCodes.Ldloc, value));
				}
				else { code.Add(Instruction.Create(OpCodes.Ldnull)); }
			}
			code.Add(Instruction.Create(OpCodes.Ret));
			foreach (Instruction i in code) { il.InsertBefore(first, i); }
			body.OptimizeMacros();
		}
	}

	sealed class Collection : System.Collections.Generic.List<Instruction> { }
}
