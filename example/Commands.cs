// The player's commands (README.md): UI events, control values, the pointer, keys, the wheel,
// waiting and a look at the screen. Each command is followed by one frame.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;

public static class Commands
{
    /// <summary>
    /// Instance members of any access level. Field adds DeclaredOnly and climbs the base types one
    /// by one, because a lookup on the derived type alone does not return private fields declared
    /// in a base class.
    /// </summary>
    const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    public static void Run(string line, TextWriter output)
    {
        // Runs of spaces give no empty words. A blank line leaves no words, and the return below
        // then skips both the command and the frame.
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        try
        {
            Do(words, output);
        }
        catch (Exception e)
        {
            // A failing command is reported and the session goes on. For an exception thrown
            // inside a method reached through Invoke, the inner exception's message is printed
            // instead of the reflection wrapper's.
            output.WriteLine($"{line}: {(e is TargetInvocationException ? e.InnerException : e).Message}");
        }
        // Runs after a failed command too, since the catch above does not rethrow.
        EngineHost.Frame();
    }

    static void Do(string[] words, TextWriter output)
    {
        // The fixed commands are matched first, so a component type with one of these names could
        // not be addressed.
        switch (words[0])
        {
            case "screen": Screen(output); return;
            case "press": EngineHost.PointerPress(Point(words)); return;
            case "move": EngineHost.PointerMove(Point(words)); return;
            case "release": EngineHost.PointerRelease(); return;
            case "key": EngineHost.KeyDown(Enum.Parse<KeyCode>(words[1])); return;
            case "scroll": EngineHost.Scroll(Number(words[1])); return;
            case "wait": EngineHost.Run(Number(words[1])); return;
        }
        // For "SandingMainMesh.timerInputField.text=600" the path is SandingMainMesh,
        // timerInputField, text. Without '=' the second part is the method name.
        string[] path = words[0].Split('=')[0].Split('.');
        object target = Active(path[0]);
        if (words[0].Contains('='))
        {
            // Type.field.member=value: a control's value, as a click on it sets it.
            for (int i = 1; i < path.Length - 1; i++) target = Field(target, path[i]).GetValue(target);
            // Everything after the first '=' is the value, so the example walks to the
            // TMP_InputField and sets its text to "600". Words after the first are not used in
            // this form.
            SetMember(target, path[^1], words[0].Substring(words[0].IndexOf('=') + 1));
            return;
        }
        // GetMethods lists public methods only. Among overloads, the first one with as many
        // parameters as there are argument words is taken: two words after the command need a
        // two-parameter method.
        MethodInfo method = target.GetType().GetMethods().FirstOrDefault(m => m.Name == path[1] && m.GetParameters().Length == words.Length - 1)
            ?? throw new MissingMethodException(path[0], path[1]);
        ParameterInfo[] ps = method.GetParameters();
        // Each argument word is converted to its parameter's type in order, so "0.5" reads the
        // same on any machine locale.
        method.Invoke(target, ps.Select((p, i) => Convert(words[i + 1], p.ParameterType)).ToArray());
    }

    // Prints each text shown, as "object name: text", then the panels shown.
    static void Screen(TextWriter output)
    {
        foreach (GameObject go in EngineHost.Objects.Where(g => g.activeInHierarchy))
        {
            TMP_Text text = go.GetComponent<TMP_Text>();
            if (text != null && text.text != "") output.WriteLine($"{go.name}: {text.text.Replace("\n", "\n    ")}");
        }
        output.WriteLine("panels: " + string.Join(", ", EngineHost.Objects.Where(g => g.activeInHierarchy && g.name.EndsWith("Panel")).Select(g => g.name)));
    }

    /// <summary>
    /// Takes the first match in EngineHost.Objects order among objects active in the hierarchy.
    /// Names are compared without namespace. A Behaviour must also be enabled, while other
    /// components, such as a Transform, count whenever their object is active.
    /// </summary>
    static Component Active(string typeName)
    {
        foreach (GameObject go in EngineHost.Objects)
            if (go.activeInHierarchy)
                foreach (Component c in go.GetComponents<Component>())
                    if (c.GetType().Name == typeName && (!(c is Behaviour b) || b.enabled)) return c;
        throw new ArgumentException($"no active {typeName}");
    }

    // A field of the object's class or of a base class, private ones included, as a scene file names it.
    public static FieldInfo Field(object target, string name)
    {
        // Climbs from the runtime type towards object, so a field in a derived class hides a base
        // field of the same name.
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, Members | BindingFlags.DeclaredOnly);
            if (f != null) return f;
        }
        throw new MissingFieldException(target.GetType().Name, name);
    }

    static void SetMember(object target, string name, string value)
    {
        // A property is tried before a field, so its setter runs with any side effects; a field is
        // written directly.
        PropertyInfo p = target.GetType().GetProperty(name, Members);
        if (p != null) p.SetValue(target, Convert(value, p.PropertyType));
        else
        {
            FieldInfo f = Field(target, name);
            f.SetValue(target, Convert(value, f.FieldType));
        }
    }

    /// <summary>
    /// Strings pass through unchanged; other types go through ChangeType with the invariant
    /// culture.
    /// </summary>
    static object Convert(string s, Type type)
        => type == typeof(string) ? s : System.Convert.ChangeType(s, type, CultureInfo.InvariantCulture);

    static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);
    /// <summary>
    /// x and y come from the two words after the command, e.g. "press 960 540".
    /// </summary>
    static Vector2 Point(string[] words) => new Vector2(Number(words[1]), Number(words[2]));
}
