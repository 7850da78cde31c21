namespace App.Base
{
	using System;
	using System.IO;
	using System.Reflection;
	using System.Runtime.InteropServices;

	internal static class SoundPlayer
	{
        #region Импорт методов

        [DllImport("CoreDll.DLL", EntryPoint = "PlaySound", SetLastError = true)]
        [Obfuscation]
        private static extern Int32 WCE_PlaySoundBytes(
            [MarshalAs(UnmanagedType.LPArray)] byte[] szSound,
            IntPtr hMod,
            Int32 flags);

        #endregion

		// The sound being played, pinned so the asynchronous playback can read it after Play
		// returns; it is released by the next Play or by StopSound.
		private static GCHandle playingSound;

        public static void Play(Stream stream)
		{
			byte[] data = new byte[stream.Length];
			// Reads the whole stream in one call; the stream must be seekable so Length is known.
			stream.Read(data, 0, (int)stream.Length);
			Play(data);
		}

        /// <summary>
		/// Останавливает воспроизведение звука
		/// </summary>
		public static void StopSound()
		{
			try
			{
				// A null sound stops whatever is playing.
				WCE_PlaySoundBytes(null, IntPtr.Zero, 0);
			}
			catch
            {
			}
			if (playingSound.IsAllocated)
				playingSound.Free();
		}
		
		public static void Play(byte[] sound)
		{
			GCHandle previous = playingSound;
			playingSound = GCHandle.Alloc(sound, GCHandleType.Pinned);
			try
			{
				// Flags 5 pass the bytes as an in-memory sound and play it asynchronously; the
				// array must contain a complete wave image.
				WCE_PlaySoundBytes(sound, IntPtr.Zero, 5);
			}
			catch
            {
			}
			if (previous.IsAllocated)
				previous.Free();
		}
	}
}
