/*
 * Reads one typed command line and drives the hosted game with it. Run splits off the first word
 * and dispatches; call and set walk a dotted path by reflection. Resolve finds the starting object
 * or type, and Step follows each middle name as a field, property, component or child. Call or Set
 * then acts on the last name, with Parse turning argument text into the needed type. Time passes
 * only through Frame, which steps the engine by the real seconds since its last call, so wait is
 * how coroutines and animations get to run between commands. Results go to the console through
 * Print and Describe, and screen walks every active object tree.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Host
{
    // The typed commands, standing in for the player's taps and the game's play:
    //   call Type.member[.member...] [args]   calls a method of the first active Type (or the static
    //                                         class Type), following fields and properties on the way
    //   set Type.member[.member...] value     sets a field or property
    //   screen                                prints every active object with what it shows
    //   load NAME | pause | resume | wait SECONDS | quit
    // Instead of a type, the first name may be an active object's name; a later name may be a
    // component type or a child's name of the object reached so far. Words in double quotes may
    // hold spaces: call "Achievement Button.Button.onClick.Invoke"
    public static class Commands
    {
        /// <summary>
        /// Lookups see private and static members, and inherited public and protected static ones,
        /// so a path can reach a script's private field or a static member declared on a base
        /// class.
        /// </summary>
        const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy;

        /// <summary>
        /// Types are searched in this order, so a name in the game's assembly (the one holding
        /// OnlineSceneManager) wins over the same name in the engine or the socket plugin;
        /// assemblies[0] also marks the game's own scripts in screen.
        /// </summary>
        static readonly Assembly[] assemblies = { typeof(OnlineSceneManager).Assembly, typeof(GameObject).Assembly, typeof(socketplugin.ShareNetWork).Assembly };
        /// <summary>
        /// Real time since start-up; lastFrame holds its value at the last stepped frame and starts
        /// at zero, so the first Frame steps by all the time since the host started.
        /// </summary>
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static double lastFrame;

        // runs one typed command line on the main thread between frames; returns false on quit
        public static bool Run(string line)
        {
            line = line.Trim();
            if (line.Length == 0)
                return true;
            // The command is everything up to the first space and rest is the trimmed remainder,
            // e.g. "wait  0.5" gives command wait and rest 0.5; a blank line does nothing and
            // keeps the loop going.
            int space = line.IndexOf(' ');
            string command = space < 0 ? line : line.Substring(0, space);
            string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            // A failing command is printed and the loop goes on; only quit returns false.
            try
            {
                switch (command)
                {
                    case "quit":
                        return false;
                    case "call":
                        Call(rest);
                        break;
                    case "set":
                        Set(rest);
                        break;
                    case "screen":
                        Screen();
                        break;
                    case "load":
                        // The scene name is the rest of the line as typed, spaces included and
                        // quotes not removed, e.g. load Friend Countdown.
                        UnityEngine.SceneManagement.SceneManager.LoadScene(rest);
                        break;
                    case "pause":
                        EngineHost.ApplicationPause(true);
                        break;
                    case "resume":
                        EngineHost.ApplicationPause(false);
                        break;
                    case "wait":
                        // The invariant culture makes the dot the decimal mark whatever the
                        // machine's locale; a missing or bad number throws and is printed as an
                        // error.
                        Wait(float.Parse(rest, CultureInfo.InvariantCulture));
                        break;
                    default:
                        Console.WriteLine("unknown command: " + command + " (call, set, screen, load, pause, resume, wait, quit)");
                        break;
                }
            }
            catch (Exception e)
            {
                // Reflection wraps an exception thrown inside the called method, so it is
                // unwrapped to print the game's own exception type and message.
                if (e is TargetInvocationException && e.InnerException != null)
                    e = e.InnerException;
                Console.WriteLine("error: " + e.GetType().Name + ": " + e.Message);
            }
            return true;
        }

        // One frame as long as the real time since the last one.
        internal static void Frame()
        {
            // Time between calls is not split: if 10 s have passed since the last Frame, Step gets
            // about 10 at once.
            double now = clock.Elapsed.TotalSeconds;
            EngineHost.Step((float)(now - lastFrame));
            lastFrame = now;
        }

        // Keeps stepping frames in real time, about 50 a second.
        internal static void Wait(float seconds)
        {
            // Each pass sleeps about 20 ms and then steps, so wait 1 gives roughly 50 frames of a
            // little over 0.02 s each; a zero or negative wait steps no frame at all.
            double end = clock.Elapsed.TotalSeconds + seconds;
            while (clock.Elapsed.TotalSeconds < end)
            {
                Thread.Sleep(20);
                Frame();
            }
        }

        static void Call(string text)
        {
            // Quoted words may hold spaces, so words[0] is the whole dotted path with its quotes
            // removed, and the remaining words are the arguments.
            List<string> words = Split(text);
            if (words.Count == 0)
                throw new ArgumentException("call Type.member[.member...] [args]");
            string[] path = words[0].Split('.');
            // next is the first path name Resolve did not use; if none is left, the command only
            // named an object or type and prints what Resolve found.
            object target = Resolve(path, out Type type, out int next);
            if (next >= path.Length)
            {
                Print(target);
                return;
            }
            // Every name but the last is a step to a value, and type follows the runtime type of
            // each value reached.
            for (; next < path.Length - 1; next++)
                target = Step(target, ref type, path[next]);
            string name = path[path.Length - 1];
            string[] args = words.Skip(1).ToArray();

            // Candidates are the non-generic methods of that name taking at least as many
            // parameters as there are arguments, with every extra one optional. With two args,
            // M(int, string) and M(int, string, bool b = false) qualify and M(int) does not.
            MethodInfo[] methods = type.GetMethods(Members).Where(m => m.Name == name && !m.IsGenericMethodDefinition
                && m.GetParameters().Length >= args.Length
                && m.GetParameters().Skip(args.Length).All(p => p.HasDefaultValue)).ToArray();
            if (methods.Length == 0)
            {
                // With no such method, an argument-free call reads the last name as a field,
                // property, component or child and prints it, so call Type.field shows a value.
                if (args.Length > 0)
                    throw new MissingMethodException(type.Name + " has no method " + name + " taking " + args.Length + " arguments");
                Print(Step(target, ref type, name));
                return;
            }
            Exception failure = null;
            // Overloads are tried from the fewest parameters. The first whose arguments all parse
            // is invoked, and if none parses, the last parse error is thrown.
            foreach (MethodInfo method in methods.OrderBy(m => m.GetParameters().Length))
            {
                object[] values;
                try
                {
                    ParameterInfo[] parameters = method.GetParameters();
                    // Given arguments are parsed into the parameter types in order, and missing
                    // trailing ones take their declared defaults.
                    values = parameters.Select((p, i) => i < args.Length ? Parse(args[i], p.ParameterType) : p.DefaultValue).ToArray();
                }
                catch (Exception e)
                {
                    failure = e;
                    continue;
                }
                // An exception thrown by the invoked method is not caught here, so no further
                // overload is tried after a parsed one runs.
                object result = method.Invoke(method.IsStatic ? null : Need(target, type, name), values);
                // A void method prints nothing; any other result is printed, null included.
                if (method.ReturnType != typeof(void))
                    Print(result);
                return;
            }
            throw failure;
        }

        static void Set(string text)
        {
            // The path ends at the first space and the value is the rest of the line, unsplit, so
            // the value may hold spaces but the path may not.
            int space = text.IndexOf(' ');
            if (space < 0)
                throw new ArgumentException("set Type.member[.member...] value");
            string[] path = text.Substring(0, space).Split('.');
            string value = Unquote(text.Substring(space + 1).Trim());
            object target = Resolve(path, out Type type, out int next);
            if (next >= path.Length)
                throw new ArgumentException("set needs a member after " + path[0]);
            for (; next < path.Length - 1; next++)
                target = Step(target, ref type, path[next]);
            string name = path[path.Length - 1];
            // A field of that name wins over a property. Because of the binding flags, the
            // property's setter may be private.
            FieldInfo field = type.GetField(name, Members);
            if (field != null)
            {
                field.SetValue(field.IsStatic ? null : Need(target, type, name), Parse(value, field.FieldType));
                return;
            }
            PropertyInfo property = type.GetProperty(name, Members);
            if (property == null || !property.CanWrite)
                throw new MissingMemberException(type.Name + " has no settable " + name);
            // A static setter ignores the target, so a static property can be set from a type with
            // no active instance.
            property.SetValue(property.SetMethod.IsStatic ? null : Need(target, type, name), Parse(value, property.PropertyType));
        }

        // The object the path starts from: the first active component of a type (nested types
        // followed), null for a static member, or an active object named by the first name.
        static object Resolve(string[] path, out Type type, out int next)
        {
            // A top-level type name is tried first; only when no searched assembly has one is the
            // name matched exactly against the active GameObjects' names.
            type = FindType(path[0]);
            next = 1;
            if (type == null)
            {
                // Only active objects are found, and the first one with that name in the returned
                // order is used.
                GameObject named = Object.FindObjectsOfType(typeof(GameObject)).Cast<GameObject>().FirstOrDefault(go => go.name == path[0]);
                if (named == null)
                    throw new ArgumentException("no type or active object named " + path[0]);
                type = typeof(GameObject);
                return named;
            }
            // Following names that are nested types descend into them, e.g. Outer.Inner.Member
            // ends with type Inner and next pointing at Member.
            while (next < path.Length && type.GetNestedType(path[next], BindingFlags.Public | BindingFlags.NonPublic) is Type nested)
            {
                type = nested;
                next++;
            }
            // A static member, or a type that is not an engine object, needs no instance, so null
            // is returned and the next steps must be static.
            if (next < path.Length && IsStatic(type, path[next]))
                return null;
            if (!typeof(Object).IsAssignableFrom(type))
                return null;
            // Only one active object of the type is used, even when several exist.
            Object found = Object.FindObjectOfType(type);
            if (found == null)
                throw new ArgumentException("no active " + type.Name);
            return found;
        }

        /// <summary>
        /// True when any member of that name (method, field or readable property) is static, even
        /// if instance members share the name.
        /// </summary>
        static bool IsStatic(Type type, string name)
        {
            foreach (MemberInfo member in type.GetMember(name, Members))
            {
                if (member is MethodInfo method && method.IsStatic) return true;
                if (member is FieldInfo field && field.IsStatic) return true;
                if (member is PropertyInfo property && property.GetMethod != null && property.GetMethod.IsStatic) return true;
            }
            return false;
        }

        /// <summary>
        /// Matches top-level types by simple name, without namespace; the first match in assembly
        /// order wins.
        /// </summary>
        static Type FindType(string name)
        {
            foreach (Assembly assembly in assemblies)
                foreach (Type type in assembly.GetTypes())
                    if (!type.IsNested && type.Name == name)
                        return type;
            return null;
        }

        // The value of a field or property, or a component of the object reached so far.
        static object Step(object target, ref Type type, string name)
        {
            // Lookup order is a field, then a readable non-indexed property, then (on a GameObject
            // or component) a component whose type has that name, then a child with that name.
            FieldInfo field = type.GetField(name, Members);
            PropertyInfo property = field == null ? type.GetProperty(name, Members) : null;
            object value;
            if (field != null)
                value = field.GetValue(field.IsStatic ? null : Need(target, type, name));
            else if (property != null && property.GetMethod != null && property.GetIndexParameters().Length == 0)
                value = property.GetValue(property.GetMethod.IsStatic ? null : Need(target, type, name));
            else
            {
                // A component target stands for its GameObject here, so a path can go from one
                // component to a sibling component.
                GameObject owner = target as GameObject ?? (target as Component)?.gameObject;
                Type componentType = owner == null ? null : FindType(name);
                if (componentType == null || !typeof(Component).IsAssignableFrom(componentType))
                {
                    // Transform.Find also takes a slash path below the object, so one name like
                    // Panel/Text reaches a deeper child.
                    Transform child = owner == null ? null : owner.transform.Find(name);
                    if (child == null)
                        throw new MissingMemberException(type.Name + " has no member " + name);
                    type = typeof(GameObject);
                    return child.gameObject;
                }
                value = owner.GetComponent(componentType);
                if (value == null)
                    throw new ArgumentException(owner.name + " has no " + name);
                type = componentType;
                return value;
            }
            // A destroyed engine object compares equal to null, so both a real null and a
            // destroyed object stop the walk with a message naming the member.
            if (value == null || (value is Object unityObject && unityObject == null))
                throw new NullReferenceException(type.Name + "." + name + " is null");
            // The walk goes on from the value's runtime type, so members of a subclass held in a
            // base-typed field are reachable.
            type = value.GetType();
            return value;
        }

        /// <summary>
        /// Only instance members come here; static ones pass null instead.
        /// </summary>
        static object Need(object target, Type type, string name)
        {
            if (target == null)
                throw new ArgumentException(type.Name + "." + name + " needs an instance");
            return target;
        }

        static object Parse(string text, Type type)
        {
            // Quotes are stripped again so a quoted set value parses as its content.
            text = Unquote(text);
            if (type == typeof(string)) return text;
            // The word null gives null for any reference type except string, where it stays the
            // text null.
            if (text == "null" && !type.IsValueType) return null;
            if (type == typeof(bool)) return bool.Parse(text);
            // Enum names match without regard to case.
            if (type.IsEnum) return Enum.Parse(type, text, true);
            if (type == typeof(Vector2) || type == typeof(Vector3))
            {
                // Comma-separated numbers with a dot decimal: "1,2" gives Vector2(1, 2), and for a
                // Vector3 a missing third number becomes 0.
                float[] parts = text.Split(',').Select(p => float.Parse(p, CultureInfo.InvariantCulture)).ToArray();
                return type == typeof(Vector2) ? new Vector2(parts[0], parts[1]) : (object)new Vector3(parts[0], parts[1], parts.Length > 2 ? parts[2] : 0);
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                // An engine object argument is the first active object of the parameter's type;
                // the typed text is ignored.
                Object found = Object.FindObjectOfType(type);
                if (found == null)
                    throw new ArgumentException("no active " + type.Name);
                return found;
            }
            // Everything else goes through Convert.ChangeType with the invariant culture, so a
            // type without a conversion from string fails here.
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        static string Unquote(string text)
            => text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"' ? text.Substring(1, text.Length - 2) : text;

        // Words split at spaces; a word in double quotes may hold spaces.
        static List<string> Split(string text)
        {
            var words = new List<string>();
            var word = new StringBuilder();
            bool quoted = false, any = false;
            foreach (char c in text)
            {
                // A quote toggles quoting and is dropped, and it counts as starting a word, so ""
                // yields an empty word.
                if (c == '"')
                {
                    quoted = !quoted;
                    any = true;
                }
                else if (c == ' ' && !quoted)
                {
                    // Runs of spaces add no empty words because any is false after the first.
                    if (any) words.Add(word.ToString());
                    word.Clear();
                    any = false;
                }
                else
                {
                    word.Append(c);
                    any = true;
                }
            }
            // The last word has no space after it and is added here.
            if (any) words.Add(word.ToString());
            return words;
        }

        static void Print(object value)
        {
            // Collections other than strings print each item through Describe in brackets, e.g.
            // [1, 2, 3].
            if (value is IEnumerable list && !(value is string))
                Console.WriteLine("[" + string.Join(", ", list.Cast<object>().Select(Describe)) + "]");
            else
                Console.WriteLine(Describe(value));
        }

        static string Describe(object value)
        {
            // A destroyed engine object prints as null.
            if (value == null || (value is Object unityObject && unityObject == null))
                return "null";
            // Engine objects, primitives, strings, enums and other structs print through their own
            // string form.
            if (value is Object || value.GetType().IsPrimitive || value is string || value.GetType().IsEnum || value.GetType().IsValueType)
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            // Plain data objects: their public fields.
            FieldInfo[] fields = value.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance);
            if (fields.Length == 0)
                return value.ToString();
            // Field values are printed through Convert.ToString, one level deep, not described
            // further.
            return "{" + string.Join(", ", fields.Select(f => f.Name + "=" + Convert.ToString(f.GetValue(value), CultureInfo.InvariantCulture))) + "}";
        }

        // Every active object's path, with its components of the game, what its texts and input
        // fields show, image fills and sprites, and animator values.
        static void Screen()
        {
            // The active scene's name comes first, then each root's tree.
            Console.WriteLine("scene: " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            foreach (GameObject root in EngineHost.SceneRoots())
                Screen(root.transform, root.name);
        }

        static void Screen(Transform transform, string path)
        {
            GameObject go = transform.gameObject;
            // An inactive object is skipped with its whole subtree, even children that are active
            // themselves.
            if (!go.activeSelf)
                return;
            var line = new StringBuilder(path);
            // Components add their parts in component order. The UI cases come before the general
            // MonoBehaviour case, so a Text prints its text rather than its type name.
            foreach (Component component in go.GetComponents<Component>())
            {
                switch (component)
                {
                    case Text text:
                        line.Append(" text=\"" + text.text + "\"");
                        break;
                    case InputField input:
                        line.Append(" input=\"" + input.text + "\"");
                        break;
                    case Image image:
                        line.Append(" image(fill=" + image.fillAmount.ToString("0.##", CultureInfo.InvariantCulture)
                            + (image.sprite != null ? ", sprite=" + image.sprite.name : "") + ")");
                        break;
                    case Button:
                        line.Append(" button");
                        break;
                    case Animator animator:
                        line.Append(" animator(" + string.Join(", ", animator.Parameters.Select(p => p.Key + "=" + p.Value)) + ")");
                        break;
                    // Other scripts are listed by type name only when they come from the game's
                    // assembly; other engine components add nothing.
                    case MonoBehaviour behaviour when behaviour.GetType().Assembly == assemblies[0]:
                        line.Append(" [" + behaviour.GetType().Name + (behaviour.enabled ? "" : ", disabled") + "]");
                        break;
                }
            }
            Console.WriteLine(line);
            // Children follow their parent, each line carrying the slash-joined path from the
            // root, e.g. Canvas/Start Match/Count.
            for (int i = 0; i < transform.childCount; i++)
                Screen(transform.GetChild(i), path + "/" + transform.GetChild(i).name);
        }
    }
}
