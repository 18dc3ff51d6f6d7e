// Makes the sample expansion file that ships beside the host, with the project's own model
// classes, serializer and importer: a package whose "sc_menu" scene has a sprite that can be
// dragged, a bitmap-font text and a button whose Up script plays a sound and logs a line. The art
// is a blank white placeholder and the sound is silent.
//   dotnet run --project stubs/SampleContent -- <expansion file to write>
using System;
using System.IO;
using System.Linq;
using Branonia.Framework.Engine.Serialization;
using Branonia.Framework.Mathematics;
using Branonia.Framework.Objects;
using Branonia.Framework.Objects.Models;
using Branonia.Framework.Objects.Models.Entities;
using Branonia.Framework.Objects.Models.Events;
using Branonia.Framework.Objects.Models.Resources;
using Branonia.Framework.Resources;
using Branonia.Framework.Script;
using Framework.Utilities.Billing.Android;

namespace SampleContent
{
    public static class Sample
    {
        public const string Title = "Считаем!";

        public static void Main(string[] args)
        {
            var folder = Path.Combine(Path.GetTempPath(), "branonia-sample-" + Guid.NewGuid());
            Write(Build(), folder);
            Import(folder, Path.GetFullPath(args[0]));
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Adds one script command a line to the event.
        /// </summary>
        public static T Script<T>(T value, params string[] lines) where T : Event
        {
            foreach (var line in lines)
                value.Script.Commands.Add(new ScriptCommand { ScriptText = line });
            return value;
        }

        public static DataPackage Build()
        {
            BranoniaContext.RegisterTypes();
            if (BillingConfigurator.CacheFolder == null)
                BillingConfigurator.CacheFolder = Path.GetTempPath();

            var package = new DataPackage();
            var blank = new ResourceImage("blank", 64, 64) { ResourceFile = "blank" };
            var click = new ResourceSoundEffect("click") { ResourceFile = "click", Duration = 0.5f };
            var font = new ResourceBmFont("font") { ResourceFile = "font" };
            foreach (var letter in Title.Distinct())
                font.CharToGlyph[letter] = new ResourceBmFontGlyph { Texture = blank, SizeX = 1, SizeY = 1, FrameSizeX = 24, FrameSizeY = 32, Advance = 28 };
            package.Resources.Resources.AddRange(new Resource[] { blank, click, font });

            var menu = package.AddGameScene("sc_menu");
            package.CurrentScene = menu;
            menu.Loaded = Script(new Event(), "log.Message('sc_menu loaded');");
            var layer = menu.Layers[0];

            var logo = new SpriteItem(layer, "logo", blank, new ObjectTransform()) { UserInteractions = true, Draggable = true };
            logo.Transform.Position = new Vector(512, -150);
            layer.AddObject(logo);

            var title = new TextItem { Name = "title", Font = font, Text = "<p align=\"center\">" + Title + "</p>", LineWidth = 400, LineHeight = 40 };
            title.Transform.Position = new Vector(312, -300);
            layer.AddObject(title);

            var button = new SpriteItem(layer, "button", blank, new ObjectTransform()) { UserInteractions = true };
            button.Transform.Position = new Vector(512, -550);
            Script(button.Up, "sound.PlaySoundResource('click');", "log.Message('button up');");
            layer.AddObject(button);
            return package;
        }

        /// <summary>
        /// The files of a bundle: package.pkg, and each image and sound under its resource file
        /// name (the blank placeholder and the silent sound).
        /// </summary>
        public static void Write(DataPackage package, string folder)
        {
            Directory.CreateDirectory(folder);
            using (var stream = File.Create(Path.Combine(folder, "package.pkg")))
                BranoniaSerializer.Instance.Serialize(package, stream);
            foreach (var resource in package.GetAllResources())
            {
                if (resource is ResourceImage)
                    File.Copy(Path.Combine(AppContext.BaseDirectory, "blank.png"), Path.Combine(folder, resource.ResourceFile + ".png"), true);
                if (resource is ResourceSoundEffect || resource is ResourceSoundTrack)
                    File.Copy(Path.Combine(AppContext.BaseDirectory, "silence.mp3"), Path.Combine(folder, resource.ResourceFile + ".mp3"), true);
            }
        }

        public static void Import(string folder, string expansionFile)
        {
            ResourcesFacade.Instance.Factory.CreateImporter("", "", "").Import(Platform.Android, folder, expansionFile);
        }
    }
}
