/*
 * Tests of prirotra.DotNet: the validation base, model subscription, the lazy cache, persistent
 * references and the Newtonsoft serializer settings.
 */
using System.Collections.Generic;
using System.Numerics;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using prirotra.DotNet;
using Xunit;

namespace prirotra.Tests
{
	public class DotNetTests
	{
		/// <summary>
		/// A model with one rule: Name must not be empty.
		/// </summary>
		private class Person : ModelValidatableBase
		{
			private string _Name;
			public string Name { get => _Name; set => SetProperty(ref _Name, value); }
			public Person() => RegisterValidatableProperty(nameof(Name), () => BooleanValidation(!string.IsNullOrEmpty(Name)));
		}

		[Fact]
		public void ValidationRuleErrorShowsInErrorAndIndexerAndFollowsChangesWhileStarted()
		{
			var person = new Person();
			// Name is null, yet there is no error before StartValidation, because rules only run
			// once validation is started.
			Assert.Null(person.Error);
			person.StartValidation();
			Assert.False(string.IsNullOrEmpty(person.Error));
			// The rule's message appears both in Error and in the indexer for the property.
			Assert.Equal(person.Error, person[nameof(Person.Name)]);

			person.Name = "Ada";
			Assert.Null(person.Error);
			Assert.Null(person[nameof(Person.Name)]);

			person.StopValidation();
			person.Name = "";
			// Once validation is stopped, changes are not checked; ValidateOnce runs the rules a
			// single time and ClearValidationResults empties the results.
			Assert.Null(person.Error);
			person.ValidateOnce();
			Assert.NotNull(person.Error);
			person.ClearValidationResults();
			Assert.Null(person.Error);
		}

		[Fact]
		public void ModelSubscriptionRunsTheHandlerAtOnceAsForEveryProperty()
		{
			var person = new Person { Name = "Ada" };
			var seen = new List<string>();
			person.Subscribe((s, e) => { if (e.Is(nameof(Person.Name))) seen.Add(person.Name); });
			person.Name = "Grace";
			// Subscribe calls the handler at once, as if every property had changed, so the old
			// name is recorded before the new one.
			Assert.Equal(new[] { "Ada", "Grace" }, seen);
		}

		[Fact]
		public void LazyCacheComputesOnceAndAgainAfterInvalidate()
		{
			int runs = 0;
			// Each computation increments runs, so the value shows how often the factory has run.
			var cache = new LazyCache<int>(cancel => ++runs);
			var changes = new List<string>();
			cache.Subscribe((s, e) => changes.Add(e.PropertyName)); // unlike a model's, not called at once
			Assert.Equal(1, cache.Value);
			Assert.Equal(1, cache.Value);
			cache.Invalidate();
			// Invalidate raises a change of Value, and the next read runs the factory again,
			// giving 2.
			Assert.Equal(new[] { nameof(cache.Value) }, changes);
			Assert.Equal(2, cache.Value);
		}

		[Fact]
		public void PersistentReferenceResolvesThroughThePageTableAfterSerialization()
		{
			var data = new object();
			// Registers the object under a key in the shared page table, and the JSON stores that
			// key instead of the object.
			SingletonBase<PersistentPageTable>.Instance.Establish("test/data", data);
			var reference = new PersistentReference<object> { Data = data };
			string json = JsonConvert.SerializeObject(reference);
			Assert.Contains("test/data", json);
			Assert.Same(data, JsonConvert.DeserializeObject<PersistentReference<object>>(json).Data);
			// An object that has no entry in the page table does not resolve, so Data reads as
			// null.
			Assert.Null(new PersistentReference<object> { Data = new object() }.Data);
		}

		[DataContract]
		private class Node
		{
			[DataMember] public Vector3 Position;
			[DataMember] public Quaternion Rotation;
			[DataMember] public Node Shared;
			[DataMember] public Node Other;
		}

		[Fact]
		public void SerializerSettingsRoundTripVectorsQuaternionsAndSharedReferences()
		{
			var shared = new Node { Position = new Vector3(1, 2, 3) };
			// Shared and Other refer to the same node, which tests whether references are
			// preserved.
			var root = new Node { Position = new Vector3(-1.5f, 0, 4), Rotation = Quaternion.CreateFromYawPitchRoll(0.1f, 0.2f, 0.3f), Shared = shared, Other = shared };
			var settings = prirotra.NewtonsoftJson.Settings.Create();
			var back = JsonConvert.DeserializeObject<Node>(JsonConvert.SerializeObject(root, settings), settings);
			Assert.Equal(root.Position, back.Position);
			Assert.Equal(root.Rotation, back.Rotation);
			Assert.Equal(shared.Position, back.Shared.Position);
			// The same instance on both fields shows that the settings restore the shared
			// reference instead of making two copies.
			Assert.Same(back.Shared, back.Other);
		}
	}
}
