/*
 * Tests global settings persistence, the order in which Log calls its handlers, the Average and
 * Profile frame statistics, and localized property editor attributes. Settings and Log are shared
 * singletons, so the tests restore defaults or remove their handlers in finally.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using Branonia.Framework.Localization;
using Branonia.Framework.Utilities;
using Xunit;

namespace Branonia.Tests
{
	public class UtilitiesTests
	{
		[Fact]
		public void SettingsSavedAndLoadedBack()
		{
			var stream = new MemoryStream();
			Settings.Default.Platform = Platform.Android;
			Settings.Default.PlayMusic = false;
			Settings.Save(stream);

			// LoadDefaults sets PlayMusic back to true, which shows that the Load below is what
			// restores false.
			Settings.LoadDefaults();
			Assert.True(Settings.Default.PlayMusic);
			Settings.Load(new MemoryStream(stream.ToArray()));

			Assert.Equal(Platform.Android, Settings.Default.Platform);
			Assert.False(Settings.Default.PlayMusic);
			Settings.LoadDefaults();
		}

		[Fact]
		public void LogReachesTheSpecificThenTheCommonHandler()
		{
			var seen = new List<string>();
			System.EventHandler<MessageEventArgs> any = (s, e) => seen.Add("any:" + e.Value);
			System.EventHandler<MessageEventArgs> error = (s, e) => seen.Add("error:" + e.Value + ":" + e.StackTrace);
			Log.Instance.AnyLogHandler += any;
			Log.Instance.ErrorHandler += error;
			try
			{
				Log.Instance.Error("broken", "at here");
				Log.Instance.Warning(null);
			}
			finally
			{
				Log.Instance.AnyLogHandler -= any;
				Log.Instance.ErrorHandler -= error;
			}

			// The error-specific handler runs before the common one, and the null warning text
			// reaches the common handler as an empty string.
			Assert.Equal(new[] { "error:broken:at here", "any:broken", "any:" }, seen);
		}

		[Fact]
		public void AverageReportsTheMeanOfTheLastCompletedRun()
		{
			var average = new Average();
			// Eleven values of 10 report nothing yet. The twelfth value closes that run, so
			// GetValue gives its mean, 10, and the 40 alone starts the next run, hence Count 1.
			for (var i = 0; i < 11; i++)
				average.AddValue(10);
			Assert.Equal(0, average.GetValue());

			average.AddValue(40);
			Assert.Equal(10, average.GetValue());
			Assert.Equal(1, average.Count);
		}

		[Fact]
		public void ProfileFeedsFrameAveragesFromNamedEntries()
		{
			var profile = new Profile();
			// Each Start/Finish pair counts as one frame. Over twelve frames the named RenderFrame
			// entry averages to 2000, and UpdateFrame, never set, stays 0.
			for (var i = 0; i < 12; i++)
			{
				profile.Start();
				profile.MethodsInfo["RenderFrame"] = 2000;
				profile.Finish();
			}

			Assert.Equal(2000, profile.RenderFrame);
			Assert.Equal(0, profile.UpdateFrame);
		}

		/// <summary>
		/// Read through TypeDescriptor in the test below.
		/// </summary>
		[PropertyEditorCategory("Look")]
		[PropertyEditorDisplayName("Width")]
		public int Sample { get; set; }

		[Fact]
		public void PropertyAttributesShowTheLocalizedTextAndKeepTheKey()
		{
			var property = TypeDescriptor.GetProperties(this)["Sample"];

			Assert.Equal("Look", property.Category);
			Assert.Equal("Width", property.DisplayName);
			var category = (PropertyEditorCategoryAttribute)property.Attributes[typeof(PropertyEditorCategoryAttribute)];
			Assert.Equal("Look", category.KeyValue);
			// "Look" localizes to itself here, so the shown Category and the stored key are the
			// same text.
			Assert.Equal("Look", Localizator.Instance.Localize("Look"));
		}
	}
}
