/*
 * Host platform services: a back-button event, the platform identity, opening URLs and exiting.
 */
using System;
using Branonia.Framework.Engine.Graphics;
using Branonia.Framework.Utilities;

namespace Branonia.Framework.Objects
{
	public interface IPlatform
	{
		EventHandler BackPressed { get; set; }

		Platform Platform { get; }

		void OpenUrl(string url);
		void Exit();
	}
}
