using System.Collections.Generic;
using System.IO;
using System.Text;
using Branonia.Framework.Engine.Serilization;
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
			BranoniaSerializer.Instance.Serialize(Graph(), new MemoryStream());

			var code = BranoniaSerializer.Instance.GenerateTypeRegistrationCode();

			Assert.Contains("new Instantiator(\"Dictionary<String, List<Int32>>\", typeof(Dictionary<String, List<Int32>>), () => new Dictionary<String, List<Int32>>()),", code);
		}

		[Fact]
		public void LiteFormatResolvesIdentifiedObjectsThroughTheSource()
		{
			var holder = Graph();
			var stream = new MemoryStream();
			var source = BranoniaSerializer.Instance.SerializeLite(holder, stream);

			var read = (Holder)BranoniaSerializer.Instance.DeserializeLite(new MemoryStream(stream.ToArray()), source);

			Assert.NotSame(holder, read);
			Assert.Same(holder.Main, read.Main);
			Assert.Same(holder.Nodes[1], read.Nodes[1]);
			Assert.Equal(new[] { 1, 2 }, read.Pet.Tricks["sit"]);

			var clone = (Node)BranoniaSerializer.CloneObjectLight(holder.Main, source, false);
			Assert.Equal("first", clone.Name);
			Assert.Same(holder.Nodes[1], clone.Next);
			Assert.Equal(new Vector(1, 2, 3), clone.Place);
		}
	}
}
