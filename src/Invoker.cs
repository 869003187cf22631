using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;

/// <summary>
/// Marks the method that a stub's key runs.
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
internal sealed class BodyAttribute : Attribute {
    public BodyAttribute(string key) {
        Key = key;
    }

    public string Key { get; private set; }
}

/// <summary>
/// The session: runs the body that carries a key, with the stub's arguments.
/// </summary>
internal sealed class Invoker {
    private readonly Dictionary<string, MethodInfo> bodies = new Dictionary<string, MethodInfo>();

    public Invoker() {
        const BindingFlags all = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance | BindingFlags.DeclaredOnly;
        foreach (Type type in typeof(Invoker).Assembly.GetTypes()) {
            foreach (MethodInfo method in type.GetMethods(all)) {
                BodyAttribute body = method.GetCustomAttribute<BodyAttribute>();
                if (body != null) {
                    bodies.Add(body.Key, method);
                }
            }
        }
    }

    public void Execute(Stream stream, string key, object[] args) {
        Evaluate(stream, key, args);
    }

    /// <summary>
    /// An instance body runs on args[0] with the rest; by-ref values are copied back into args.
    /// </summary>
    public object Evaluate(Stream stream, string key, object[] args) {
        MethodInfo body = bodies[key];
        object target = null;
        object[] parameters = args ?? new object[0];
        if (!body.IsStatic) {
            target = args[0];
            parameters = new object[args.Length - 1];
            Array.Copy(args, 1, parameters, 0, parameters.Length);
        }
        try {
            return body.Invoke(target, parameters);
        } catch (TargetInvocationException ex) {
            ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
            throw;
        } finally {
            if (!body.IsStatic) {
                Array.Copy(parameters, 0, args, 1, parameters.Length);
            }
        }
    }
}
