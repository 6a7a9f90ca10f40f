// Stand-in for Plugin.SimpleAudioPlayer: a player with no sound device; it reads the sound it is given and records that it played.
using System;
using System.IO;

namespace Plugin.SimpleAudioPlayer
{
	public interface ISimpleAudioPlayer : IDisposable
	{
		double Volume { get; set; }
		bool IsPlaying { get; }
		bool Load(Stream audioStream);
		bool Load(string fileName);
		void Play();
		void Stop();
	}

	public static class CrossSimpleAudioPlayer
	{
		static readonly Lazy<ISimpleAudioPlayer> current = new Lazy<ISimpleAudioPlayer>(() => CreateSimpleAudioPlayer());

		public static ISimpleAudioPlayer Current
		{
			get { return current.Value; }
		}

		public static ISimpleAudioPlayer CreateSimpleAudioPlayer()
		{
			return new SimpleAudioPlayerImplementation();
		}
	}

	class SimpleAudioPlayerImplementation : ISimpleAudioPlayer
	{
		byte[] sound;

		public double Volume { get; set; } = 1;

		/// <summary>
		/// True from Play until Stop: there is no device to say when the sound ends.
		/// </summary>
		public bool IsPlaying { get; private set; }

		/// <summary>
		/// Reads the whole stream, so a missing or empty sound shows here.
		/// </summary>
		public bool Load(Stream audioStream)
		{
			Stop();
			var buffer = new MemoryStream();
			audioStream.CopyTo(buffer);
			sound = buffer.Length > 0 ? buffer.ToArray() : null;
			return sound != null;
		}

		public bool Load(string fileName)
		{
			if (!File.Exists(fileName))
				return false;
			using (var stream = File.OpenRead(fileName))
				return Load(stream);
		}

		public void Play()
		{
			if (sound != null)
				IsPlaying = true;
		}

		public void Stop()
		{
			IsPlaying = false;
		}

		public void Dispose()
		{
			Stop();
			sound = null;
		}
	}
}
