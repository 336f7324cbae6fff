// Replacement for Easy Save 2 (ES2): saves tagged values to plain-text files in Application.persistentDataPath.
//
// A path is "FILE" or "FILE?tag=TAG"; a relative FILE is taken inside Application.persistentDataPath.
// A file holds one tag a line, as TAG=TYPE:VALUE, for example:
//   level_=int:3
//   _isCasualMode=bool:true
//   name=string:Sir Robin\nthe Brave
//   _board_=int[]:1,0,2
//   counts_=Dictionary<string,int>:gold=3,wood=5
//   pivot=Vector2:0.5 0.5
//   icon=Sprite:AAAAAAAAgD8
// Numbers use the invariant culture; Vector2, Rect (x y width height) and Texture2D (width height)
// are numbers separated by spaces; arrays and lists are comma-separated; dictionaries are
// comma-separated KEY=VALUE pairs. In tags and values a backslash escapes the next character
// (\\, \,, \=), \n and \r stand for line breaks and \e for an empty item of a list. A type with an
// ES2Type is stored as the base64 (without padding) of the bytes its Write produced.

using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

/// <summary>
/// Values are kept as lines of text, so files written by Easy Save 2 itself cannot be read here,
/// since that library uses its own binary format, and files written here cannot be read by it.
/// </summary>
public static class ES2
{
	const string DefaultTag = "default";
	static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

	static readonly Dictionary<Type, string> BuiltInNames = new Dictionary<Type, string>
	{
		{ typeof(bool), "bool" }, { typeof(int), "int" }, { typeof(float), "float" },
		{ typeof(string), "string" }, { typeof(Vector2), "Vector2" },
		{ typeof(Rect), "Rect" }, { typeof(Texture2D), "Texture2D" },
	};

	static readonly Dictionary<Type, ES2Type> es2Types = new Dictionary<Type, ES2Type>();

	public static void Save<T>(T param, string path) { Save(path, typeof(T), param); }
	public static void Save<T>(T[] param, string path) { Save(path, typeof(T[]), param); }
	public static void Save<T>(List<T> param, string path) { Save(path, typeof(List<T>), param); }
	public static void Save<TKey, TValue>(Dictionary<TKey, TValue> param, string path) { Save(path, typeof(Dictionary<TKey, TValue>), param); }

	public static T Load<T>(string path) { return (T)Load(path, typeof(T)); }
	public static T[] LoadArray<T>(string path) { return (T[])Load(path, typeof(T[])); }
	public static List<T> LoadList<T>(string path) { return (List<T>)Load(path, typeof(List<T>)); }
	public static Dictionary<TKey, TValue> LoadDictionary<TKey, TValue>(string path) { return (Dictionary<TKey, TValue>)Load(path, typeof(Dictionary<TKey, TValue>)); }

	/// <summary>Whether the file exists or, for a path with a tag, whether the file holds that tag.</summary>
	public static bool Exists(string path)
	{
		ParsePath(path, out string file, out string tag);
		return File.Exists(file) && (tag == null || FindLine(File.ReadAllLines(file), tag) >= 0);
	}

	/// <summary>Deletes the file or, for a path with a tag, only that tag's line.</summary>
	public static void Delete(string path)
	{
		ParsePath(path, out string file, out string tag);
		if (tag == null)
			File.Delete(file);
		else if (File.Exists(file))
			File.WriteAllLines(file, File.ReadAllLines(file).Where(line => TagOf(line) != tag));
	}

	static void Save(string path, Type type, object value)
	{
		ParsePath(path, out string file, out string tag);
		string line = Escape(tag ?? DefaultTag) + "=" + TypeName(type) + ":" + Format(value, type);
		List<string> lines = File.Exists(file) ? File.ReadAllLines(file).ToList() : new List<string>();
		int index = FindLine(lines, tag ?? DefaultTag);
		if (index >= 0)
			lines[index] = line;
		else
			lines.Add(line);
		string folder = Path.GetDirectoryName(file);
		if (!string.IsNullOrEmpty(folder))
			Directory.CreateDirectory(folder);
		File.WriteAllLines(file, lines);
	}

	static object Load(string path, Type type)
	{
		ParsePath(path, out string file, out string tag);
		tag = tag ?? DefaultTag;
		if (!File.Exists(file))
			throw new FileNotFoundException("ES2: no save file " + file, file);
		string[] lines = File.ReadAllLines(file);
		int index = FindLine(lines, tag);
		if (index < 0)
			throw new KeyNotFoundException("ES2: no tag '" + tag + "' in " + file);

		string rest = lines[index].Substring(IndexOfUnescaped(lines[index], '=', 0) + 1);
		int colon = rest.IndexOf(':');
		string savedType = colon < 0 ? rest : rest.Substring(0, colon);
		if (colon < 0 || savedType != TypeName(type))
			throw new InvalidDataException("ES2: tag '" + tag + "' in " + file + " holds " + savedType + ", not " + TypeName(type));
		return Parse(rest.Substring(colon + 1), type);
	}

	static void ParsePath(string path, out string file, out string tag)
	{
		int query = path.IndexOf('?');
		file = Path.Combine(Application.persistentDataPath, query < 0 ? path : path.Substring(0, query));
		// The tag is everything after the '?tag=' prefix, so further Easy Save 2 path settings
		// such as &encrypt=true are not read as settings but become part of the tag.
		tag = query < 0 ? null : path.Substring(query + "?tag=".Length);
	}

	static int FindLine(IList<string> lines, string tag)
	{
		for (int i = 0; i < lines.Count; i++)
			if (TagOf(lines[i]) == tag)
				return i;
		return -1;
	}

	/// <summary>The tag of a TAG=TYPE:VALUE line, or null for any other line.</summary>
	static string TagOf(string line)
	{
		int equals = IndexOfUnescaped(line, '=', 0);
		return equals < 0 ? null : Unescape(line.Substring(0, equals));
	}

	// ---- Types ----

	/// <summary>The ES2Type in the loaded assemblies that handles a type, or null.</summary>
	internal static ES2Type TypeFor(Type type)
	{
		if (!es2Types.ContainsKey(type))
			FindES2Types(); // an assembly loaded since the last search may hold it
		return es2Types.TryGetValue(type, out ES2Type es2Type) ? es2Type : null;
	}

	static void FindES2Types()
	{
		foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
		{
			Type[] types;
			try { types = assembly.GetTypes(); }
			catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
			foreach (Type t in types)
				if (t.IsSubclassOf(typeof(ES2Type)) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
				{
					var es2Type = (ES2Type)Activator.CreateInstance(t);
					es2Types[es2Type.type] = es2Type;
				}
		}
	}

	static Type ElementType(Type type)
	{
		if (type.IsArray)
			return type.GetElementType();
		return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
	}

	static bool IsDictionary(Type type)
	{
		return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>);
	}

	/// <summary>The type's name as written in the file: int, int[] (also for lists), Dictionary&lt;string,int&gt;.</summary>
	static string TypeName(Type type)
	{
		if (ElementType(type) != null)
			return ScalarName(ElementType(type)) + "[]";
		if (IsDictionary(type))
			return "Dictionary<" + string.Join(",", type.GetGenericArguments().Select(ScalarName)) + ">";
		return ScalarName(type);
	}

	static string ScalarName(Type type)
	{
		if (BuiltInNames.TryGetValue(type, out string name))
			return name;
		if (TypeFor(type) != null)
			return type.Name;
		// Only the types in BuiltInNames and types with an ES2Type are accepted here. Any other
		// type, such as Vector3 or Color, throws NotSupportedException, whereas Easy Save 2
		// handles those Unity types itself.
		throw new NotSupportedException("ES2: cannot save or load " + type);
	}

	// ---- Text ----

	static string Format(object value, Type type)
	{
		if (ElementType(type) != null)
			return string.Join(",", ((IEnumerable)value).Cast<object>().Select(item => Item(item, ElementType(type))));
		if (IsDictionary(type))
		{
			Type[] args = type.GetGenericArguments();
			var dictionary = (IDictionary)value;
			return string.Join(",", dictionary.Keys.Cast<object>().Select(k => Item(k, args[0]) + "=" + Item(dictionary[k], args[1])));
		}
		return Escape(FormatScalar(value, type));
	}

	static string Item(object value, Type type)
	{
		string text = Escape(FormatScalar(value, type));
		return text.Length == 0 ? @"\e" : text;
	}

	static object Parse(string text, Type type)
	{
		Type elementType = ElementType(type);
		List<string> items = text.Length == 0 ? new List<string>() : Split(text, ',');
		if (type.IsArray)
		{
			Array array = Array.CreateInstance(elementType, items.Count);
			for (int i = 0; i < items.Count; i++)
				array.SetValue(ParseScalar(Unescape(items[i]), elementType), i);
			return array;
		}
		if (elementType != null)
		{
			var list = (IList)Activator.CreateInstance(type);
			foreach (string item in items)
				list.Add(ParseScalar(Unescape(item), elementType));
			return list;
		}
		if (IsDictionary(type))
		{
			Type[] args = type.GetGenericArguments();
			var dictionary = (IDictionary)Activator.CreateInstance(type);
			foreach (string item in items)
			{
				int equals = IndexOfUnescaped(item, '=', 0);
				if (equals < 0)
					throw new FormatException("ES2: dictionary entry without '=': " + item);
				dictionary[ParseScalar(Unescape(item.Substring(0, equals)), args[0])] = ParseScalar(Unescape(item.Substring(equals + 1)), args[1]);
			}
			return dictionary;
		}
		return ParseScalar(Unescape(text), type);
	}

	static string FormatScalar(object value, Type type)
	{
		if (!BuiltInNames.ContainsKey(type))
		{
			var stream = new MemoryStream();
			TypeFor(type).Write(value, new ES2Writer(new BinaryWriter(stream)));
			return Convert.ToBase64String(stream.ToArray()).TrimEnd('=');
		}
		switch (value)
		{
			case null: return "";
			case bool b: return b ? "true" : "false";
			case Vector2 v: return Numbers(v.x, v.y);
			case Rect r: return Numbers(r.x, r.y, r.width, r.height);
			// Only the texture's width and height are stored, so loading gives a new Texture2D of
			// that size with no image. Easy Save 2 saves the image itself.
			case Texture2D t: return Numbers(t.width, t.height);
			default: return Convert.ToString(value, Inv); // int, float, string
		}
	}

	static string Numbers(params object[] numbers)
	{
		return string.Join(" ", numbers.Select(n => Convert.ToString(n, Inv)));
	}

	static object ParseScalar(string text, Type type)
	{
		if (!BuiltInNames.ContainsKey(type))
		{
			byte[] bytes = Convert.FromBase64String(text.PadRight((text.Length + 3) / 4 * 4, '='));
			return TypeFor(type).Read(new ES2Reader(new BinaryReader(new MemoryStream(bytes))));
		}
		if (type.IsPrimitive || type == typeof(string))
			return Convert.ChangeType(text, type, Inv);
		float[] n = text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(s => float.Parse(s, Inv)).ToArray();
		if (type == typeof(Vector2))
			return new Vector2(n[0], n[1]);
		if (type == typeof(Rect))
			return new Rect(n[0], n[1], n[2], n[3]);
		return new Texture2D((int)n[0], (int)n[1]);
	}

	static string Escape(string text)
	{
		var sb = new StringBuilder();
		foreach (char c in text)
		{
			switch (c)
			{
				case '\n': sb.Append(@"\n"); break;
				case '\r': sb.Append(@"\r"); break;
				case '\\': case ',': case '=': sb.Append('\\').Append(c); break;
				default: sb.Append(c); break;
			}
		}
		return sb.ToString();
	}

	static string Unescape(string text)
	{
		var sb = new StringBuilder();
		for (int i = 0; i < text.Length; i++)
		{
			if (text[i] != '\\' || i + 1 == text.Length)
				sb.Append(text[i]);
			else
			{
				char c = text[++i];
				if (c == 'n') sb.Append('\n');
				else if (c == 'r') sb.Append('\r');
				else if (c != 'e') sb.Append(c);
			}
		}
		return sb.ToString();
	}

	static int IndexOfUnescaped(string text, char c, int start)
	{
		for (int i = start; i < text.Length; i++)
		{
			if (text[i] == '\\')
				i++;
			else if (text[i] == c)
				return i;
		}
		return -1;
	}

	/// <summary>Splits at each unescaped separator, leaving the pieces escaped.</summary>
	static List<string> Split(string text, char separator)
	{
		var pieces = new List<string>();
		int start = 0;
		for (int end; (end = IndexOfUnescaped(text, separator, start)) >= 0; start = end + 1)
			pieces.Add(text.Substring(start, end - start));
		pieces.Add(text.Substring(start));
		return pieces;
	}
}

/// <summary>Saves and loads one type as bytes. Subclasses with a public parameterless constructor are found by reflection.</summary>
public abstract class ES2Type
{
	public readonly Type type;
	public int key;

	protected ES2Type(Type type) { this.type = type; }

	public abstract void Write(object data, ES2Writer writer);
	public abstract object Read(ES2Reader reader);
}

public sealed class ES2_float : ES2Type
{
	public ES2_float() : base(typeof(float)) { key = 2; }

	public override void Write(object data, ES2Writer writer) { writer.writer.Write((float)data); }
	public override object Read(ES2Reader reader) { return reader.reader.ReadSingle(); }
}

/// <summary>Writes values as bytes: arrays as their length then their items.</summary>
public class ES2Writer
{
	public BinaryWriter writer;

	internal ES2Writer(BinaryWriter writer) { this.writer = writer; }

	public void Write<T>(T param) { Write(param, typeof(T)); }

	void Write(object value, Type type)
	{
		if (type.IsArray)
		{
			var array = (Array)value;
			writer.Write(array.Length);
			foreach (object item in array)
				Write(item, type.GetElementType());
			return;
		}
		switch (value)
		{
			case bool b: writer.Write(b); break;
			case int i: writer.Write(i); break;
			case float f: writer.Write(f); break;
			case string s: writer.Write(s); break;
			case Vector2 v: writer.Write(v.x); writer.Write(v.y); break;
			case Rect r: writer.Write(r.x); writer.Write(r.y); writer.Write(r.width); writer.Write(r.height); break;
			case Texture2D t: writer.Write(t.width); writer.Write(t.height); break;
			default:
				ES2Type es2Type = ES2.TypeFor(type) ?? throw new NotSupportedException("ES2: cannot write " + type);
				es2Type.Write(value, this);
				break;
		}
	}
}

/// <summary>Reads values written by an ES2Writer, in the same order.</summary>
public class ES2Reader
{
	public BinaryReader reader;

	internal ES2Reader(BinaryReader reader) { this.reader = reader; }

	public T Read<T>() { return (T)Read(typeof(T)); }

	/// <summary>Reads an array's length, then each item through the given ES2Type.</summary>
	public T[] ReadArray<T>(ES2Type type)
	{
		var array = new T[reader.ReadInt32()];
		for (int i = 0; i < array.Length; i++)
			array[i] = (T)type.Read(this);
		return array;
	}

	object Read(Type type)
	{
		if (type.IsArray)
		{
			Array array = Array.CreateInstance(type.GetElementType(), reader.ReadInt32());
			for (int i = 0; i < array.Length; i++)
				array.SetValue(Read(type.GetElementType()), i);
			return array;
		}
		if (type == typeof(bool)) return reader.ReadBoolean();
		if (type == typeof(int)) return reader.ReadInt32();
		if (type == typeof(float)) return reader.ReadSingle();
		if (type == typeof(string)) return reader.ReadString();
		if (type == typeof(Vector2)) return new Vector2(reader.ReadSingle(), reader.ReadSingle());
		if (type == typeof(Rect)) return new Rect(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
		if (type == typeof(Texture2D)) return new Texture2D(reader.ReadInt32(), reader.ReadInt32());
		ES2Type es2Type = ES2.TypeFor(type) ?? throw new NotSupportedException("ES2: cannot read " + type);
		return es2Type.Read(this);
	}
}
