/*
 * Stores containers as encrypted files under Application.persistentDataPath, one file per
 * combination of container, user id and application id, with the joined name passed through a
 * Guard call to make the file name. Saving turns the object into text with Manager.Serialize, then
 * UTF-8 bytes, then AES. Loading reverses those steps. The AES key and IV come from _pw, which
 * OnLoad derives from the application id, so OnLoad must run before any save or load or files are
 * handled with a key from an empty password. Callbacks run before each method returns, and the
 * version queries throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;
using Norvelia.Core.Shared.Models.Client;
using Norvelia.Core.Shared.Utilities;

namespace Norvelia.Core.Client.Modules.Data
{
	public class LocalData : Data.IData, IModule {
		/// <summary>
		/// Password for key derivation. It stays empty until OnLoad fills it.
		/// </summary>
		private string _pw = string.Empty;
		/// <summary>
		/// The salt is fixed, so the same password always yields the same key and IV, and files
		/// saved in one run can be read in the next.
		/// </summary>
		private byte[] _salt = Encoding.ASCII.GetBytes("SALT_PLACEHOLDER");

		Norvelia.Data.DataTypes Data.IData.Type { get { return Norvelia.Data.DataTypes.Local; } }

		public void GetVersion(string container, Action<string, int> responseHandler)
		{
			throw new NotSupportedException();
		}

		public void GetVersion(string userId, string applicationId, string container, Action<string, int> responseHandler)
		{
			throw new NotSupportedException();
		}

		public void GetVersions(List<string> containers, Action<List<ContainerModel>> responseHandler)
		{
			throw new NotSupportedException();
		}

		public void GetVersions(string userId, string applicationId, List<string> containers, Action<List<ContainerModel>> responseHandler)
		{
			throw new NotSupportedException();
		}

		public void GetMetadataVersion(string container, Action<string, int> responseHandler)
		{
			throw new NotSupportedException();
		}

		public void GetMetadataVersions(List<string> containers, Action<List<ContainerModel>> responseHandler)
		{
			throw new NotSupportedException();
		}

        public void LoadContainer<T>(string userId, string applicationId, string container, Action<string, T> responseHandler) where T : class
		{
			byte[] containerBytes = null;
			// The parts are joined without separators. For example, container "inv", user "u1" and
			// application "app" give "invu1app", which then becomes the file name.
			string containerFilename = string.Format("{0}{1}{2}", container, userId, applicationId);
			string path = string.Format("{0}/{1}.kiz", Application.persistentDataPath, Guard.ObfuscateStringAlpha(containerFilename, containerFilename.Length));
			// A missing, unreadable or undecryptable file leaves the bytes null, so the handler
			// receives null rather than an error.
			if (File.Exists(path))
			{
				try
				{
					containerBytes = Decrypt(File.ReadAllBytes(path));
				}
				catch (Exception e)
				{
					Debug.LogErrorFormat("Unable to load container [{0}] Error:[{1}]", container, e.ToString());
				}
			}
			if (responseHandler != null)
            {
                // Deserialize maps null bytes to null, so a missing file and a failed decrypt both
                // reach the caller as null.
                responseHandler(container, Deserialize<T>(containerBytes));
			}
		}

        public void LoadContainer<T>(string container, Action<string, T> responseHandler) where T : class
		{
            // Uses the local user id and the configured application, the same parts SaveContainer
            // and DeleteContainer use, so they all resolve to one file.
            LoadContainer<T>(Norvelia.Data.Utils.LocalUserId, Manager.Settings.ApplicationId, container, responseHandler);
		}

        public void LoadMetaContainer<T>(string container, Action<string, T> responseHandler) where T : class
		{
            // An empty user id keeps metadata in a separate file from a user container of the same
            // name.
            LoadContainer<T>(string.Empty, Manager.Settings.ApplicationId, container, responseHandler);
		}

        public void SaveContainer<T>(string container, T data, Action<string, bool> responseHandler) where T : class
		{
			bool success = false;
			string containerFilename = string.Format("{0}{1}{2}", container, Norvelia.Data.Utils.LocalUserId, Manager.Settings.ApplicationId);
			string path = string.Format("{0}/{1}.kiz", Application.persistentDataPath, Guard.ObfuscateStringAlpha(containerFilename, containerFilename.Length));
			try
			{
				Debug.LogFormat("Saving data for container [{0}] to [{1}]", container, path);
				// If data is null, Serialize and Encrypt both return null and File.WriteAllBytes
				// throws on the null array. The save then reports false instead of writing a file.
				File.WriteAllBytes(path, Encrypt(Serialize(data)));
				success = true;
			}
			catch (Exception e)
			{
				Debug.LogErrorFormat("Unable to save container [{0}] Error:[{1}]", container, e.ToString());
			}
			if (responseHandler != null)
			{
				responseHandler(container, success);
			}
		}

		/// <summary>
		/// Writes the local copy of a metadata container where LoadMetaContainer reads it (empty
		/// user id), apart from the user's own container of the same name.
		/// </summary>
		public void SaveMetaContainer<T>(string container, T data, Action<string, bool> responseHandler) where T : class
		{
			bool success = false;
			string containerFilename = string.Format("{0}{1}{2}", container, string.Empty, Manager.Settings.ApplicationId);
			string path = string.Format("{0}/{1}.kiz", Application.persistentDataPath, Guard.ObfuscateStringAlpha(containerFilename, containerFilename.Length));
			try
			{
				File.WriteAllBytes(path, Encrypt(Serialize(data)));
				success = true;
			}
			catch (Exception e)
			{
				Debug.LogErrorFormat("Unable to save metadata container [{0}] Error:[{1}]", container, e.ToString());
			}
			if (responseHandler != null)
			{
				responseHandler(container, success);
			}
		}

		public void DeleteContainer(string container, Action<string, bool> responseHandler)
		{
			// Starts true, so deleting a container that has no file counts as success.
			bool success = true;
			string containerFilename = string.Format("{0}{1}{2}", container, Norvelia.Data.Utils.LocalUserId, Manager.Settings.ApplicationId);
			string path = string.Format("{0}/{1}.kiz", Application.persistentDataPath, Guard.ObfuscateStringAlpha(containerFilename, containerFilename.Length));
			if (File.Exists(path))
			{
				try
				{
					File.Delete(path);
				}
				catch (Exception e)
				{
					Debug.LogErrorFormat("Unable to delete container [{0}] Error:[{1}]", container, e.ToString());
					success = false;
				}
			}
			if (responseHandler != null)
			{
				responseHandler(container, success);
			}
		}

		public void OnLoad()
		{
			// Computed only once. Later OnLoad calls keep the first password even if settings
			// change.
			if (_pw.Length == 0)
			{
				_pw = Guard.ObfuscateString(Manager.Settings.ApplicationId, Manager.Settings.ApplicationId.Length);
			}
		}

		public void OnUnload()
		{
		}

		private byte[] Encrypt(byte[] input)
		{
			// Empty input gives null rather than an encrypted empty block.
			if (input == null || input.Length == 0)
				return null;

			// The key and IV are read from one derivation stream in order: 32 bytes, then 16, with
			// AesManaged's default 256-bit key and 128-bit block. Decrypt reads them in the same
			// order to get the same pair, and changing either order makes existing files
			// unreadable.
			var pdb = new Rfc2898DeriveBytes(_pw, _salt);
			using (var ms = new MemoryStream())
			{
				var aes = new AesManaged();
				aes.Key = pdb.GetBytes(aes.KeySize / 8);
				aes.IV = pdb.GetBytes(aes.BlockSize / 8);
				// The CryptoStream is disposed before ToArray, so its final padded block is
				// flushed into the buffer.
				using (var cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
				{
					cs.Write(input, 0, input.Length);
				}
				return ms.ToArray();
			}
		}

		private byte[] Decrypt(byte[] input)
		{
			if (input == null || input.Length == 0)
				return null;

			var pdb = new Rfc2898DeriveBytes(_pw, _salt);
			using (var ms = new MemoryStream())
			{
				var aes = new AesManaged();
				aes.Key = pdb.GetBytes(aes.KeySize / 8);
				aes.IV = pdb.GetBytes(aes.BlockSize / 8);
				// Decryption also writes through the stream. A wrong key or a damaged file can
				// throw when the final block is flushed on dispose, and LoadContainer catches
				// that.
				using (var cs = new CryptoStream(ms, aes.CreateDecryptor(), CryptoStreamMode.Write))
				{
					cs.Write(input, 0, input.Length);
				}
				return ms.ToArray();
			}
		}

		private byte[] Serialize<T>(T obj) where T : class
		{
			if (obj == null)
			{
				return null;
			}
			return (Encoding.UTF8.GetBytes(Manager.Serialize(obj)));
		}

		private T Deserialize<T>(byte[] data) where T : class
		{
			if (data == null)
			{
				return null;
			}
			// Reads the bytes as UTF-8 to match the encoding Serialize used.
			return Manager.Deserialize<T>(Encoding.UTF8.GetString(data));
		}
	}
}
