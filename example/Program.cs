// The start: registers the scene builders, loads the boot scene, runs the loop and reads typed commands
// (wait, click, key, axis, quit) from standard input in place of taps.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace Example
{
    public static class Program
    {
        /// <summary>
        /// The same fixed step in seconds is passed to every EngineLoop call here, so each frame
        /// stepped from this class has the same length.
        /// </summary>
        const float Dt = 0.02f;

        public static int Main(string[] args)
        {
            // Sets the invariant culture for this thread and new ones, so float.Parse of "0.5",
            // Convert.ChangeType of click arguments and printed numbers use a dot whatever the
            // machine's locale.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine("Scene loaded: " + scene.name);
            // A numeric RANDOM_SEED fixes UnityEngine.Random, so runs with the same seed and input
            // repeat one random sequence. If the variable is missing or not a number, TryParse
            // fails and the state is left alone.
            if (int.TryParse(Environment.GetEnvironmentVariable("RANDOM_SEED"), out int seed)) UnityEngine.Random.InitState(seed);
            Scenes.Register();
            // The first argument names the starting scene, e.g. Menu_scene; without one the boot
            // scene loads.
            SceneManager.LoadScene(args.Length > 0 ? args[0] : Scenes.Boot);
            // Steps once before the first command is read, so the loaded scene has had a frame
            // before any click.
            EngineLoop.Frame(Dt);

            string line;
            // Ends when something has asked the application to quit, such as the quit command, or
            // when standard input closes and ReadLine returns null.
            while (!Application.quitRequested && (line = Console.ReadLine()) != null)
            {
                // A failing command only prints an error, and reading goes on. The inner exception
                // is shown because reflection's Invoke wraps the called method's own exception.
                try { Execute(line.Trim()); }
                catch (Exception e) { e = e.InnerException ?? e; Console.WriteLine("Error: " + e.GetType().Name + ": " + e.Message); }
            }
            // At end of input Quit is still called, unless a quit was already requested, so
            // shutdown runs the same way in both cases.
            if (!Application.quitRequested) Application.Quit();
            return 0;
        }

        /// <summary>
        /// A command given too few arguments throws at args[0] or args[1], and Main prints that as
        /// an error.
        /// </summary>
        static void Execute(string line)
        {
            // Blank lines and lines starting with # are skipped, so command files can carry notes.
            if (line.Length == 0 || line.StartsWith("#")) return;
            // A null separator array splits at any whitespace, and RemoveEmptyEntries folds runs
            // of spaces, so "click  Shop.Buy 3" gives click, Shop.Buy and 3.
            var parts = line.Split((char[]) null, StringSplitOptions.RemoveEmptyEntries);
            var args = parts.Skip(1).ToArray();
            switch (parts[0])
            {
                case "wait": EngineLoop.Run(float.Parse(args[0]), Dt); break;
                // Key names match KeyCode members ignoring case, so "escape" is Escape, and a
                // frame is stepped so the press is seen. Axis only sets the value and steps
                // nothing.
                case "key": Input.PressKey((KeyCode) Enum.Parse(typeof(KeyCode), args[0], true)); EngineLoop.Frame(Dt); break;
                case "axis": Input.SetAxis(args[0], float.Parse(args[1])); break;
                case "quit": Application.Quit(); break;
                case "click": Click(args[0], args.Skip(1).ToArray()); break;
                default: Console.WriteLine("Error: unknown command " + parts[0]); break;
            }
        }

        /// <summary>
        /// Calls a public method as the button wired to it would: on the first active object of the type
        /// (`Type#N` takes the N-th, from 0), or statically. Members may come between the type and the method
        /// (`Type.field.Method`, `Type.list.0.Method`); a member in place of the method is read. A value that comes back is printed.
        /// A PointerEventData parameter takes up to four numbers (position x y, delta x y).
        /// </summary>
        static void Click(string target, string[] args)
        {
            var parts = target.Split('.');
            Type type = null;
            // k walks back from the last dot-separated part, and index is the #N written on the
            // part taken as the type.
            int k = parts.Length - 1, index = 0;
            // Tries the longest prefix first, always leaving at least one part for the chain. For
            // Hangar.Shop#1.Buy it tries Hangar.Shop with index 1, then Hangar. The k-- after a
            // hit leaves k one below the type's part count.
            for (; k > 0 && type == null; k--)
            {
                var last = parts[k - 1].Split('#');
                index = last.Length > 1 ? int.Parse(last[1]) : 0;
                type = FindType(string.Join(".", parts.Take(k - 1).Append(last[0])));
            }
            if (type == null) { Console.WriteLine("Error: unknown type in " + target); return; }
            // Takes the parts after the type: with the type found at k = 2 the loop leaves k = 1,
            // so Skip(2) gives [Buy].
            var chain = parts.Skip(k + 1).ToArray();

            const BindingFlags Any = BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;
            object owner = null;
            // The first link needs no object only when every member of that name is static and it
            // is not a serialized private field. A name with no public member also counts as
            // static here, and the loop below then reports it as unknown.
            bool firstStatic = type.GetMember(chain[0], Any).All(m => m is MethodInfo mi ? mi.IsStatic
                : m is FieldInfo fi ? fi.IsStatic : m is PropertyInfo pi && (pi.GetMethod ?? pi.SetMethod).IsStatic) && SerializedField(type, chain[0]) == null;
            if (!firstStatic)
            {
                // Finds the generic, parameterless FindObjectsOfType and closes it over the type,
                // because the type is only known at run time.
                var found = (Array) typeof(UnityEngine.Object).GetMethods(BindingFlags.Public | BindingFlags.Static)
                    .First(m => m.Name == "FindObjectsOfType" && m.IsGenericMethod && m.GetParameters().Length == 0)
                    .MakeGenericMethod(type).Invoke(null, null);
                // Disabled Behaviours are passed over while other Unity objects are kept, and #N
                // counts only the ones left, in the order FindObjectsOfType returns them.
                owner = found.Cast<UnityEngine.Object>().Where(o => !(o is Behaviour b) || b.isActiveAndEnabled).Skip(index).FirstOrDefault();
                if (owner == null) { Console.WriteLine("Error: no active " + type.FullName); return; }
            }
            for (int i = 0; i < chain.Length; i++)
            {
                // Members are looked up on the run-time type of the current value, or on the named
                // type while there is no object yet.
                var t = owner?.GetType() ?? type;
                // A number after a list picks an element, as in Type.list.0.Method. An index
                // outside the list throws, and Main prints the error.
                if (owner is System.Collections.IList list && int.TryParse(chain[i], out int n))
                {
                    owner = list[n];
                    if (i == chain.Length - 1) Console.WriteLine("Result: " + Describe(owner, 0));
                    continue;
                }
                var methods = t.GetMethods(Any).Where(m => m.Name == chain[i]).ToArray();
                var member = t.GetMember(chain[i], MemberTypes.Field | MemberTypes.Property, Any).FirstOrDefault() ?? SerializedField(t, chain[i]);
                // A link that is not last, or a last link with no method of that name, is read as
                // a field or property, public or serialized. The chain goes on through the value,
                // and a null value in the middle stops it.
                if (i < chain.Length - 1 || methods.Length == 0)
                {
                    if (member == null) { Console.WriteLine("Error: unknown member " + chain[i] + " in " + target); return; }
                    owner = member is FieldInfo fi ? fi.GetValue(owner) : ((PropertyInfo) member).GetValue(owner);
                    if (i == chain.Length - 1) Console.WriteLine("Result: " + Describe(owner, 0));
                    else if (owner == null) { Console.WriteLine("Error: " + chain[i] + " is null in " + target); return; }
                    continue;
                }
                // Overloads are tried in the order GetMethods gives them. The first whose
                // parameters take all the arguments is called, and no other is.
                foreach (var m in methods)
                {
                    var values = Convert(m.GetParameters(), args, owner as Component);
                    if (values == null) continue;
                    var result = m.Invoke(m.IsStatic ? null : owner, values);
                    if (m.ReturnType != typeof(void)) Console.WriteLine("Result: " + Describe(result, 0));
                    return;
                }
                // Reached only when no overload took the arguments.
                Console.WriteLine("Error: no " + target + " taking '" + string.Join(" ", args) + "'");
            }
        }

        /// <summary>
        /// Maps the text arguments onto the parameters in order and returns null when they don't
        /// fit, so Click moves on to the next overload. Buy(int count, bool gift = false) with "3"
        /// gives [3, false]; with "3 x" the bool fails and null comes back.
        /// </summary>
        static object[] Convert(ParameterInfo[] ps, string[] args, Component owner)
        {
            var values = new object[ps.Length];
            int a = 0;
            for (int i = 0; i < ps.Length; i++)
            {
                var t = ps[i].ParameterType;
                if (t == typeof(PointerEventData))
                {
                    // Takes the numbers that follow, up to four, stopping at the first word that
                    // is not a number. With fewer than two, the click lands on the owner's
                    // position; with fewer than four, the delta is zero.
                    var n = args.Skip(a).TakeWhile(s => float.TryParse(s, out _)).Take(4).Select(float.Parse).ToArray();
                    a += n.Length;
                    var pos = owner != null ? (Vector2) owner.transform.position : Vector2.zero;
                    values[i] = new PointerEventData(EventSystem.current)
                    {
                        position = n.Length >= 2 ? new Vector2(n[0], n[1]) : pos,
                        delta = n.Length >= 4 ? new Vector2(n[2], n[3]) : Vector2.zero
                    };
                }
                else if (a < args.Length)
                {
                    // Enums parse by name ignoring case, and other types go through ChangeType, so
                    // a value that does not convert rejects this overload.
                    try { values[i] = t.IsEnum ? Enum.Parse(t, args[a], true) : System.Convert.ChangeType(args[a], t); }
                    catch { return null; }
                    a++;
                }
                else if (ps[i].HasDefaultValue) values[i] = ps[i].DefaultValue;
                else return null;
            }
            // Left-over arguments also reject the overload, e.g. two arguments for a one-parameter
            // method.
            return a == args.Length ? values : null;
        }

        /// <summary>A value as text: an object with its own public fields and properties, two levels deep.</summary>
        static string Describe(object v, int depth)
        {
            // A destroyed Unity object compares false and prints as null. A live one is expanded
            // only at the top level and prints by name when nested.
            if (v is UnityEngine.Object o && (!o || depth > 0)) return o ? o.name : "null";
            // Values (numbers, vectors, colours) print as they format themselves.
            if (v == null || v is string || v is IFormattable || v.GetType().IsPrimitive || depth > 2
                || v.GetType().IsValueType && v.GetType().GetMethod("ToString", Type.EmptyTypes).DeclaringType != typeof(ValueType)) return v == null ? "null" : System.Convert.ToString(v, CultureInfo.InvariantCulture);
            // Collections print as their items, each one level deeper. Unity objects that
            // enumerate, such as Transform, are kept out and described as objects.
            if (v is System.Collections.IEnumerable e && !(v is UnityEngine.Object)) return "[" + string.Join(", ", e.Cast<object>().Select(x => Describe(x, depth + 1))) + "]";
            var parts = new System.Collections.Generic.List<string>();
            // Walks from the run-time type up its bases, stopping at system types and Unity's base
            // classes, so only members declared by the game's own types are listed. DeclaredOnly
            // keeps a member from being listed once per level.
            for (var t = v.GetType(); t != null && t.Assembly != typeof(object).Assembly && t != typeof(Component) && t != typeof(Behaviour)
                     && t != typeof(MonoBehaviour) && t != typeof(UnityEngine.Object) && t != typeof(ScriptableObject); t = t.BaseType)
                foreach (var m in t.GetMembers(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                {
                    // A field or getter that throws is left out instead of ending the whole
                    // description.
                    try
                    {
                        if (m is FieldInfo fi) parts.Add(m.Name + "=" + Describe(fi.GetValue(v), depth + 1));
                        else if (m is PropertyInfo pi && pi.GetIndexParameters().Length == 0 && pi.GetMethod?.IsPublic == true)
                            parts.Add(m.Name + "=" + Describe(pi.GetValue(v), depth + 1));
                    }
                    catch (Exception) { }
                }
            // Gives, e.g., "Reward {Count=3, Name=Box}".
            return v.GetType().Name + " {" + string.Join(", ", parts) + "}";
        }

        /// <summary>A non-public field the editor's inspector shows ([SerializeField]), from the type or a base type.</summary>
        static FieldInfo SerializedField(Type t, string name)
        {
            // Private fields of a base type are not returned through the derived type, so each
            // level is asked on its own with DeclaredOnly.
            for (; t != null; t = t.BaseType)
                if (t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) is FieldInfo f && f.IsDefined(typeof(SerializeField), false)) return f;
            return null;
        }

        static Type FindType(string name)
        {
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            // A nested class is written with dots too (Hangar.Outer.Inner): the last dots may stand for '+'.
            for (string n = name; n.Length > 0; )
            {
                foreach (var asm in assemblies)
                    if (asm.GetType(n) is Type t) return t;
                int d = n.LastIndexOf('.');
                if (d < 0) break;
                // Turns the last dot left into '+' and tries again: Hangar.Outer.Inner, then
                // Hangar.Outer+Inner, then Hangar+Outer+Inner. When no dot is left, the search
                // ends with null.
                n = n.Substring(0, d) + "+" + n.Substring(d + 1);
            }
            return null;
        }
    }
}
