// Stand-in for the Google Play Games plugin: holds only what the scripts call; runs in memory, no network.
// Sign-in succeeds. Tests read PlayGamesPlatform.Instance.ReportedScores (scores per leaderboard id, in order),
// LeaderboardUIShown, and SavedGameClient.Stored(slot); SavedGameClient.WriteFromAnotherDevice(slot, data) stands
// for a save made elsewhere (the next open of that slot by a client that had opened it meets a conflict); while
// SavedGameClient.Hold is set, an open is answered only at SavedGameClient.Release(), as the service answers later;
// PlayGamesPlatform.Reset() forgets the instance (sign-in, scores, saved games).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform
	{
		static PlayGamesPlatform instance;
		public static bool DebugLogEnabled { get; set; }

		public readonly Dictionary<string, List<long>> ReportedScores = new Dictionary<string, List<long>>();
		public int LeaderboardUIShown;
		public string DefaultLeaderboardForUI { get; private set; }
		readonly PlayGamesLocalUser user;
		readonly SavedGameClient savedGame = new SavedGameClient();
		bool authenticated;

		PlayGamesPlatform() { user = new PlayGamesLocalUser(this); }

		public static PlayGamesPlatform Instance
		{
			get
			{
				if (instance == null) instance = new PlayGamesPlatform();
				return instance;
			}
		}

		/// <summary>
		/// The configuration is ignored here, while the plugin builds its client from it.
		/// </summary>
		public static void InitializeInstance(PlayGamesClientConfiguration configuration)
		{
			if (instance != null) { Debug.Log("PlayGamesPlatform already initialized. Ignoring this call."); return; }
			instance = new PlayGamesPlatform();
		}

		public static PlayGamesPlatform Activate()
		{
			Social.Active = Instance;
			return Instance;
		}

		public static void Reset()
		{
			if (Social.Active == instance) Social.Active = null;
			instance = null;
			SavedGameClient.cloud.Clear();
			SavedGameClient.Hold = false;
			SavedGameClient.held.Clear();
		}

		public ILocalUser localUser { get { return user; } }
		public ISavedGameClient SavedGame { get { return savedGame; } }

		/// <summary>
		/// Sign-in always succeeds here, at once and within the call, with no account or network,
		/// unlike the plugin, whose answer comes later and can fail.
		/// </summary>
		internal void Authenticate(Action<bool> callback)
		{
			authenticated = true;
			callback(true);
		}

		/// <summary>
		/// Scores only go into ReportedScores here and nothing is sent, unlike the plugin, which
		/// submits them to the service.
		/// </summary>
		public void ReportScore(long score, string board, Action<bool> callback)
		{
			if (authenticated)
			{
				if (!ReportedScores.ContainsKey(board)) ReportedScores[board] = new List<long>();
				ReportedScores[board].Add(score);
			}
			callback(authenticated);
		}

		public void SetDefaultLeaderboardForUI(string lbid) { DefaultLeaderboardForUI = lbid; }

		public void ShowLeaderboardUI()
		{
			if (authenticated) LeaderboardUIShown++;
			else Debug.Log("ShowLeaderboardUI can only be called after authentication.");
		}
	}

	public class PlayGamesLocalUser : ILocalUser
	{
		readonly PlayGamesPlatform platform;
		internal PlayGamesLocalUser(PlayGamesPlatform platform) { this.platform = platform; }
		public void Authenticate(Action<bool> callback) { platform.Authenticate(callback); }
	}
}

namespace GooglePlayGames.BasicApi
{
	public enum DataSource { ReadCacheOrNetwork, ReadNetworkOnly }

	public struct PlayGamesClientConfiguration
	{
		public class Builder
		{
			/// <summary>
			/// EnableSavedGames records nothing and Build returns an empty configuration here,
			/// while the plugin's builder keeps the choice.
			/// </summary>
			public Builder EnableSavedGames() { return this; }
			public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration(); }
		}
	}
}

namespace GooglePlayGames.BasicApi.SavedGame
{
	public enum SavedGameRequestStatus { Success = 1, TimeoutError = -1, InternalError = -2, AuthenticationError = -3, BadInputError = -4 }

	public delegate void ConflictCallback(IConflictResolver resolver, ISavedGameMetadata original, byte[] originalData, ISavedGameMetadata unmerged, byte[] unmergedData);

	public interface IConflictResolver { void ChooseMetadata(ISavedGameMetadata chosenMetadata); }

	public interface ISavedGameMetadata
	{
		bool IsOpen { get; }
		string Filename { get; }
		string Description { get; }
	}

	public interface ISavedGameClient
	{
		void OpenWithManualConflictResolution(string filename, DataSource source, bool prefetchDataOnConflict, ConflictCallback conflictCallback, Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback);
		void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
		void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
	}

	public struct SavedGameMetadataUpdate
	{
		public string UpdatedDescription { get; private set; }

		public struct Builder
		{
			string description;
			public Builder WithUpdatedDescription(string description) { this.description = description; return this; }
			public SavedGameMetadataUpdate Build() { return new SavedGameMetadataUpdate { UpdatedDescription = description }; }
		}
	}

	// One version of a slot: what the cloud holds, or what this client last opened or committed.
	class SavedGameMetadata : ISavedGameMetadata
	{
		internal byte[] data = new byte[0];
		internal int version;
		public bool IsOpen { get; internal set; }
		public string Filename { get; internal set; }
		public string Description { get; internal set; }
		internal SavedGameMetadata Copy(bool open) { return new SavedGameMetadata { data = data, version = version, IsOpen = open, Filename = Filename, Description = Description }; }
	}

	public class SavedGameClient : ISavedGameClient
	{
		internal static readonly Dictionary<string, SavedGameMetadata> cloud = new Dictionary<string, SavedGameMetadata>();
		internal static readonly List<Action> held = new List<Action>();
		public static bool Hold;
		static int versions;
		readonly Dictionary<string, SavedGameMetadata> seen = new Dictionary<string, SavedGameMetadata>();

		public static byte[] Stored(string filename) { return Slot(filename).data; }

		public static void Release()
		{
			Action[] answers = held.ToArray();
			held.Clear();
			Hold = false;
			foreach (Action answer in answers) answer();
		}

		public static void WriteFromAnotherDevice(string filename, byte[] data) { Write(filename, data, Slot(filename).Description); }

		static SavedGameMetadata Slot(string filename)
		{
			if (!cloud.ContainsKey(filename)) cloud[filename] = new SavedGameMetadata { Filename = filename, Description = string.Empty };
			return cloud[filename];
		}

		static SavedGameMetadata Write(string filename, byte[] data, string description)
		{
			SavedGameMetadata slot = Slot(filename);
			slot.data = (byte[])data.Clone();
			slot.Description = description;
			slot.version = ++versions;
			return slot;
		}

		/// <summary>
		/// The data source is ignored here, while the plugin uses it to choose between cache and
		/// network.
		/// </summary>
		public void OpenWithManualConflictResolution(string filename, DataSource source, bool prefetchDataOnConflict, ConflictCallback conflictCallback, Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback)
		{
			SavedGameMetadata slot = Slot(filename), mine;
			if (!seen.TryGetValue(filename, out mine) || mine.version == slot.version)
			{
				Opened(slot, completedCallback);
				return;
			}
			SavedGameMetadata original = slot.Copy(false), unmerged = mine.Copy(false);
			conflictCallback(new Resolver(chosen =>
			{
				if (chosen == unmerged) Write(filename, unmerged.data, unmerged.Description);
				Opened(Slot(filename), completedCallback);
			}), original, prefetchDataOnConflict ? original.data : null, unmerged, prefetchDataOnConflict ? unmerged.data : null);
		}

		void Opened(SavedGameMetadata slot, Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback)
		{
			seen[slot.Filename] = slot.Copy(false);
			SavedGameMetadata open = slot.Copy(true);
			if (Hold) held.Add(() => completedCallback(SavedGameRequestStatus.Success, open));
			else completedCallback(SavedGameRequestStatus.Success, open);
		}

		public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
		{
			SavedGameMetadata game = (SavedGameMetadata)metadata;
			if (!game.IsOpen) completedCallback(SavedGameRequestStatus.BadInputError, null);
			else completedCallback(SavedGameRequestStatus.Success, (byte[])game.data.Clone());
		}

		public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
		{
			SavedGameMetadata game = (SavedGameMetadata)metadata;
			if (!game.IsOpen) { callback(SavedGameRequestStatus.BadInputError, null); return; }
			game.IsOpen = false;
			SavedGameMetadata slot = Write(game.Filename, updatedBinaryData, updateForMetadata.UpdatedDescription ?? game.Description);
			seen[slot.Filename] = slot.Copy(false);
			callback(SavedGameRequestStatus.Success, slot.Copy(false));
		}

		class Resolver : IConflictResolver
		{
			readonly Action<ISavedGameMetadata> choose;
			public Resolver(Action<ISavedGameMetadata> choose) { this.choose = choose; }
			public void ChooseMetadata(ISavedGameMetadata chosenMetadata) { choose(chosenMetadata); }
		}
	}
}
