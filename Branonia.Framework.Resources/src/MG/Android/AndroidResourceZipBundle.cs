using Microsoft.Xna.Framework.Graphics;
using Branonia.Framework.Rendering;
using Branonia.Framework.Rendering.MG;
using Branonia.Framework.SoundAdapter;
using Branonia.Framework.SoundAdapter.Android;

namespace Branonia.Framework.Resources.MG.Android
{
  public partial class AndroidResourceZipBundle : IResourceBundle
  {
  }
}
