// Stand-in for the Google Play Games sign-in, saved-game and leaderboard service, which is not
// rebuilt here. The account is the one named by the environment variable GPGS_ACCOUNT; each saved
// game is a file in <persistentDataPath>/cloud/, and each board keeps every account's best score in
// the same folder. Calls answer at once. Own code, written from the calls in src/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        static PlayGamesPlatform instance;
        public static bool DebugLogEnabled;
        readonly PlayGamesLocalUser user = new PlayGamesLocalUser();
        readonly CloudSavedGameClient savedGames;

        PlayGamesPlatform(PlayGamesClientConfiguration configuration)
        {
            savedGames = configuration.savedGamesEnabled ? new CloudSavedGameClient(user) : null;
        }

        public static PlayGamesPlatform Instance
        {
            get { return instance ?? (instance = new PlayGamesPlatform(new PlayGamesClientConfiguration())); }
        }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            instance = new PlayGamesPlatform(configuration);
        }

        /// <summary>Makes this the platform behind Social.</summary>
        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser { get { return user; } }

        /// <summary>Null unless saved games were enabled in the configuration.</summary>
        public ISavedGameClient SavedGame { get { return savedGames; } }

        internal static string Folder { get { return Path.Combine(Application.persistentDataPath, "cloud"); } }

        static string BoardFile(string board) { return Path.Combine(Folder, "leaderboard_" + board + ".json"); }

        static Dictionary<string, long> ReadBoard(string board)
        {
            string file = BoardFile(board);
            return File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, long>>(File.ReadAllText(file)) : new Dictionary<string, long>();
        }

        /// <summary>Keeps the account's best score on the board; false when signed out or unwritable.</summary>
        public void ReportScore(long score, string board, Action<bool> callback)
        {
            bool success = false;
            if (user.authenticated)
            {
                try
                {
                    Directory.CreateDirectory(Folder);
                    Dictionary<string, long> scores = ReadBoard(board);
                    if (!scores.TryGetValue(user.id, out long best) || score > best)
                        scores[user.id] = score;
                    File.WriteAllText(BoardFile(board), JsonSerializer.Serialize(scores));
                    success = true;
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                }
            }
            callback(success);
        }

        /// <summary>Prints the board, best first.</summary>
        public void ShowLeaderboardUI(string board)
        {
            // Writes the board to the log instead of opening the platform's leaderboard screen.
            Debug.Log("LEADERBOARD " + board);
            int rank = 1;
            foreach (KeyValuePair<string, long> entry in ReadBoard(board).OrderByDescending(e => e.Value))
                Debug.Log(rank++ + ". " + entry.Key + " " + entry.Value);
        }
    }

    class PlayGamesLocalUser : ILocalUser
    {
        public string id { get; private set; } = "";
        public bool authenticated { get; private set; }

        public void Authenticate(Action<bool, string> callback)
        {
            string account = Environment.GetEnvironmentVariable("GPGS_ACCOUNT");
            if (string.IsNullOrEmpty(account))
            {
                authenticated = false;
                callback(false, "No Google account is signed in on this device (GPGS_ACCOUNT is not set)");
                return;
            }
            id = account;
            authenticated = true;
            callback(true, "");
        }
    }

    class CloudSavedGameClient : ISavedGameClient
    {
        readonly PlayGamesLocalUser user;
        public CloudSavedGameClient(PlayGamesLocalUser user) { this.user = user; }

        class Metadata : ISavedGameMetadata
        {
            public string Filename { get; set; }
            public string Description { get; set; }
            public TimeSpan TotalTimePlayed { get; set; }
        }

        /// <summary>Success status unless signed out or the folder can't be used.</summary>
        SavedGameRequestStatus Try(Action action)
        {
            if (!user.authenticated)
                return SavedGameRequestStatus.AuthenticationError;
            try
            {
                action();
                return SavedGameRequestStatus.Success;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                return SavedGameRequestStatus.InternalError;
            }
        }

        public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            Metadata game = null;
            SavedGameRequestStatus status = Try(() =>
            {
                Directory.CreateDirectory(PlayGamesPlatform.Folder);
                string path = Path.Combine(PlayGamesPlatform.Folder, filename);
                if (!File.Exists(path))
                    File.WriteAllBytes(path, new byte[0]);
                game = new Metadata { Filename = filename };
            });
            callback(status, status == SavedGameRequestStatus.Success ? game : null);
        }

        public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
        {
            byte[] data = null;
            SavedGameRequestStatus status = Try(() => data = File.ReadAllBytes(Path.Combine(PlayGamesPlatform.Folder, metadata.Filename)));
            completedCallback(status, data);
        }

        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            SavedGameRequestStatus status = Try(() => File.WriteAllBytes(Path.Combine(PlayGamesPlatform.Folder, metadata.Filename), updatedBinaryData));
            var game = new Metadata { Filename = metadata.Filename, Description = updateForMetadata.Description, TotalTimePlayed = updateForMetadata.PlayedTime };
            callback(status, game);
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public enum DataSource { ReadCacheOrNetwork, ReadNetworkOnly }

    public class PlayGamesClientConfiguration
    {
        internal bool savedGamesEnabled;

        public class Builder
        {
            readonly PlayGamesClientConfiguration configuration = new PlayGamesClientConfiguration();
            public Builder EnableSavedGames() { configuration.savedGamesEnabled = true; return this; }
            public PlayGamesClientConfiguration Build() { return configuration; }
        }
    }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum SavedGameRequestStatus { Success, InternalError, AuthenticationError }

    public enum ConflictResolutionStrategy { UseLongestPlaytime, UseOriginal, UseUnmerged }

    public interface ISavedGameMetadata
    {
        string Filename { get; }
    }

    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
    }

    public struct SavedGameMetadataUpdate
    {
        public string Description { get; private set; }
        public TimeSpan PlayedTime { get; private set; }

        public class Builder
        {
            SavedGameMetadataUpdate update;
            public Builder WithUpdatedDescription(string description) { update.Description = description; return this; }
            public Builder WithUpdatedPlayedTime(TimeSpan playedTime) { update.PlayedTime = playedTime; return this; }
            public SavedGameMetadataUpdate Build() { return update; }
        }
    }
}
