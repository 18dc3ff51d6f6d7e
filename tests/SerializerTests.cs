/*
 * Round-trips object graphs through BranoniaSerializer over in-memory streams, using small model
 * types: a cyclic Node graph inside a Holder, enums, vectors, nested dictionaries, and types the
 * reader later fails to recognize. Every test uses the shared Instance. Its factory gets Pet and
 * the trick dictionary from the static constructor before any test runs. The tests cover the full
 * format, which keeps identity and cycles, the generated registration code, cloning, skipping
 * unknown types, and the lite format, which resolves identified objects through the source that
 * SerializeLite returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Branonia.Framework.Engine.Serialization;
using Branonia.Framework.Mathematics;
using Xunit;

namespace Branonia.Tests
{
	public enum Mood
	{
		Calm,
		Angry,
	}

	public class Node
	{
		public string Id { get; set; }

		public string Name { get; set; }

		public Node Next { get; set; }

		public Mood Mood;

		public Vector Place;

		public Dictionary<string, int> Scores = new Dictionary<string, int>();
	}

	public class Holder
	{
		public List<Node> Nodes = new List<Node>();

		public Node Main;

		public string Note;

		public Pet Pet;
	}

	public class Pet
	{
		public string Name;

		public Dictionary<string, List<int>> Tricks;
	}

	/// <summary>
	/// High is 512, a value that does not fit in a byte, so its round trip shows that enum values
	/// keep their full width.
	/// </summary>
	[System.Flags]
	public enum Marks
	{
		Low = 1,
		High = 512,
	}

	public class Tally
	{
		public string Id { get; set; }

		public int[] Counts;

		public Marks Marks;

		public List<Tally> Others = new List<Tally>();
	}

	/// <summary>
	/// Written, and then unknown to the reader (see UnknownTypesAreReadPastAndDropped).
	/// </summary>
	public class Vanished
	{
		public string Id { get; set; }

		/// <summary>
		/// The initializers give the written object fields that the reader has to skip over once
		/// the type is unknown.
		/// </summary>
		public string Name = "gone";

		public List<int> Counts = new List<int> { 1, 2 };
	}

	public class VanishedValue
	{
		/// <summary>
		/// A known Node nested inside a type that becomes unknown, so the reader must skip nested
		/// content as well.
		/// </summary>
		public Node Node = new Node { Id = "inner", Name = "inner" };
	}

	public class Shelf
	{
		public List<object> Things = new List<object>();

		public object Loose;

		public string After;
	}

	public class SerializerTests
	{
		static SerializerTests()
		{
			BranoniaSerializer.Instance.Factory.RegisterTypes(new[]
			{
				new Instantiator("Pet", typeof(Pet), () => new Pet()),
				new Instantiator("TrickTable", typeof(Dictionary<string, List<int>>), () => new Dictionary<string, List<int>>()),
			});
		}

		/// <summary>
		/// Builds first and second pointing at each other, with Main sharing first, a trailing null
		/// entry, a non-ASCII name and an empty-string Pet name.
		/// </summary>
		private static Holder Graph()
		{
			var first = new Node { Id = "a", Name = "first", Mood = Mood.Angry, Place = new Vector(1, 2, 3) };
			var second = new Node { Id = "b", Name = "второй", Next = first };
			first.Next = second;
			first.Scores["x"] = 7;
			var holder = new Holder { Main = first, Pet = new Pet { Name = "", Tricks = new Dictionary<string, List<int>> { { "sit", new List<int> { 1, 2 } } } } };
			holder.Nodes.Add(first);
			holder.Nodes.Add(second);
			holder.Nodes.Add(null);
			return holder;
		}

		[Fact]
		public void FullFormatKeepsValuesSharedInstancesAndCycles()
		{
			var stream = new MemoryStream();
			BranoniaSerializer.Instance.Serialize(Graph(), stream);
			var bytes = stream.ToArray();

			var read = (Holder)BranoniaSerializer.Instance.Deserialize(new MemoryStream(bytes));

			Assert.Same(read.Main, read.Nodes[0]);
			Assert.Same(read.Nodes[0], read.Nodes[1].Next);
			Assert.Same(read.Nodes[1], read.Nodes[0].Next);
			// The null list entry and the null Note must stay null, while the empty Pet name below
			// must come back as "" rather than null.
			Assert.Null(read.Nodes[2]);
			Assert.Null(read.Note);
			Assert.Equal("второй", read.Nodes[1].Name);
			Assert.Equal(Mood.Angry, read.Main.Mood);
			Assert.Equal(new Vector(1, 2, 3), read.Main.Place);
			Assert.Equal(7, read.Main.Scores["x"]);
			Assert.Empty(read.Nodes[1].Scores);
			Assert.Equal("", read.Pet.Name);
			Assert.Equal(new[] { 1, 2 }, read.Pet.Tricks["sit"]);
			// A registered type is written under its short name, not its assembly-qualified one.
			Assert.DoesNotContain(typeof(Pet).AssemblyQualifiedName, Encoding.UTF8.GetString(bytes));
		}

		[Fact]
		public void RegistrationCodeNamesGenericTypesAsCSharpDoes()
		{
			// Serializes first so that GenerateTypeRegistrationCode has met the types it is
			// expected to list.
			BranoniaSerializer.Instance.Serialize(Graph(), new MemoryStream());

			var code = BranoniaSerializer.Instance.GenerateTypeRegistrationCode();

			Assert.Contains("new Instantiator(\"Dictionary<String, List<Int32>>\", typeof(Dictionary<String, List<Int32>>), () => new Dictionary<String, List<Int32>>()),", code);
			// The serializer makes strings and arrays itself; they have no parameterless constructor.
			BranoniaSerializer.Instance.Serialize(new Tally { Counts = new[] { 1 } }, new MemoryStream());
			code = BranoniaSerializer.Instance.GenerateTypeRegistrationCode();
			Assert.Contains("new Instantiator(\"String\", typeof(String), () => null),", code);
			Assert.Contains("new Instantiator(\"Int32[]\", typeof(Int32[]), () => null),", code);
			Assert.Contains("new Instantiator(\"Int32\", typeof(Int32), () => new Int32()),", code);
		}

		[Fact]
		public void ValueArraysEnumsPastAByteAndGeneratedIdsRoundTrip()
		{
			// Tallies saved by an earlier run keep the Id that run generated, "1"; the new one has none.
			var tally = new Tally { Id = "1", Counts = new[] { 3, 5 }, Marks = Marks.Low | Marks.High };
			// An Id of null, an empty array, and -1, which sets every bit of Marks, are the edge
			// cases for cloning.
			tally.Others.Add(new Tally { Id = null, Counts = new int[0], Marks = (Marks)(-1) });

			var clone = (Tally)BranoniaSerializer.CloneObject(tally);

			Assert.Equal(new[] { 3, 5 }, clone.Counts);
			Assert.Equal(Marks.Low | Marks.High, clone.Marks);
			Assert.Empty(clone.Others[0].Counts);
			Assert.Equal((Marks)(-1), clone.Others[0].Marks);
			Assert.NotSame(clone, clone.Others[0]);
			// Whatever Id the Id-less tally ends up with, it must not be "1", which its parent
			// already holds.
			Assert.NotEqual("1", tally.Others[0].Id);
		}

		[Fact]
		public void UnknownTypesAreReadPastAndDropped()
		{
			var shelf = new Shelf { Loose = new VanishedValue(), After = "after" };
			shelf.Things.Add(new Vanished { Id = "v" });
			shelf.Things.Add(new Node { Id = "n", Name = "kept" });
			var stream = new MemoryStream();
			BranoniaSerializer.Instance.Serialize(shelf, stream);
			// The reader no longer knows the two types: their names are changed in the stream.
			var data = stream.ToArray();
			// The replacement has the same length, so the stream keeps its size. Because
			// "VanishedValue" starts with "Vanished", both types are renamed.
			Rename(data, "Branonia.Tests.Vanished", "Branonia.Tests.Banished");

			var read = (Shelf)BranoniaSerializer.Instance.Deserialize(new MemoryStream(data));

			// An unknown object becomes null in its slot, and reading goes on to the next entry
			// and the next field.
			Assert.Null(read.Things[0]);
			Assert.Equal("kept", ((Node)read.Things[1]).Name);
			Assert.Null(read.Loose);
			Assert.Equal("after", read.After);
		}

		private static void Rename(byte[] data, string from, string to)
		{
			var find = Encoding.UTF8.GetBytes(from);
			// Writes the bytes of to over every match in place, so to is expected to have the same
			// UTF-8 byte length as from.
			for (var i = 0; i + find.Length <= data.Length; i++)
				if (data.AsSpan(i, find.Length).SequenceEqual(find))
					Encoding.UTF8.GetBytes(to).CopyTo(data, i);
		}

		[Fact]
		public void LiteFormatResolvesIdentifiedObjectsThroughTheSource()
		{
			var holder = Graph();
			var stream = new MemoryStream();
			var source = BranoniaSerializer.Instance.SerializeLite(holder, stream);

			// The holder is rebuilt, but identified objects are taken from source rather than
			// re-created, so they are the original instances.
			var read = (Holder)BranoniaSerializer.Instance.DeserializeLite(new MemoryStream(stream.ToArray()), source);

			Assert.NotSame(holder, read);
			Assert.Same(holder.Main, read.Main);
			Assert.Same(holder.Nodes[1], read.Nodes[1]);
			Assert.Equal(new[] { 1, 2 }, read.Pet.Tricks["sit"]);

			// The clone is a new Node, but its Next resolves through source to the existing second
			// node.
			var clone = (Node)BranoniaSerializer.CloneObjectLight(holder.Main, source, false);
			Assert.Equal("first", clone.Name);
			Assert.Same(holder.Nodes[1], clone.Next);
			Assert.Equal(new Vector(1, 2, 3), clone.Place);
		}
	}
}
