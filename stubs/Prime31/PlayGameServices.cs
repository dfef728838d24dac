// Stand-in for the Prime31 Google Play Game Services plug-in (PlayGameServices, GPGManager, GPGScore, GPGSnapshot):
// an in-memory service. Sign-in always succeeds; scores are kept per leaderboard (best per player) and returned
// ranked, rank 1 = highest; snapshots are kept by name. Every event is raised on the next frame
// (UnityEngine.EngineLoop.Later).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Prime31 {
    public enum GPGLeaderboardTimeScope {
        AllTime
    }

    public enum GPGSnapshotConflictPolicy {
        MOST_RECENTLY_MODIFIED
    }

    public class GPGScore {
        public double rank { get; private set; }
        public string formattedRank { get; private set; }
        public string formattedScore { get; private set; }
        public string playerId { get; private set; }
        public string displayName { get; private set; }

        internal GPGScore(int rank, long score, string playerId, string displayName) {
            this.rank = rank;
            formattedRank = rank.ToString(CultureInfo.InvariantCulture);
            formattedScore = score.ToString(CultureInfo.InvariantCulture);
            this.playerId = playerId;
            this.displayName = displayName;
        }
    }

    public class GPGSnapshot {
        public byte[] snapshotData { get; private set; }

        internal GPGSnapshot(byte[] data) {
            snapshotData = data;
        }
    }

    public static class GPGManager {
        public static event Action<string> authenticationSucceededEvent;
        public static event Action<string> authenticationFailedEvent;
        public static event Action<string, Dictionary<string, object>> submitScoreSucceededEvent;
        public static event Action<string, string> submitScoreFailedEvent;
        public static event Action<List<GPGScore>> loadScoresSucceededEvent;
        public static event Action<string, string> loadScoresFailedEvent;
        public static event Action saveSnapshotSucceededEvent;
        public static event Action<string> saveSnapshotFailedEvent;
        public static event Action<GPGSnapshot> loadSnapshotSucceededEvent;
        public static event Action<string> loadSnapshotFailedEvent;

        internal static void RaiseAuthenticationSucceeded(string playerId) {
            Action<string> h = authenticationSucceededEvent;
            if (h != null) h(playerId);
        }

        internal static void RaiseSubmitScoreSucceeded(string leaderboardId, Dictionary<string, object> metadata) {
            Action<string, Dictionary<string, object>> h = submitScoreSucceededEvent;
            if (h != null) h(leaderboardId, metadata);
        }

        internal static void RaiseSubmitScoreFailed(string leaderboardId, string error) {
            Action<string, string> h = submitScoreFailedEvent;
            if (h != null) h(leaderboardId, error);
        }

        internal static void RaiseLoadScoresSucceeded(List<GPGScore> scores) {
            Action<List<GPGScore>> h = loadScoresSucceededEvent;
            if (h != null) h(scores);
        }

        internal static void RaiseLoadScoresFailed(string leaderboardId, string error) {
            Action<string, string> h = loadScoresFailedEvent;
            if (h != null) h(leaderboardId, error);
        }

        internal static void RaiseSaveSnapshotSucceeded() {
            Action h = saveSnapshotSucceededEvent;
            if (h != null) h();
        }

        internal static void RaiseSaveSnapshotFailed(string error) {
            Action<string> h = saveSnapshotFailedEvent;
            if (h != null) h(error);
        }

        internal static void RaiseLoadSnapshotSucceeded(GPGSnapshot snapshot) {
            Action<GPGSnapshot> h = loadSnapshotSucceededEvent;
            if (h != null) h(snapshot);
        }

        internal static void RaiseLoadSnapshotFailed(string error) {
            Action<string> h = loadSnapshotFailedEvent;
            if (h != null) h(error);
        }

        // Events this stand-in never raises need no clearing.
        internal static void ClearSubscribers() {
            authenticationSucceededEvent = null;
            submitScoreSucceededEvent = null;
            submitScoreFailedEvent = null;
            loadScoresSucceededEvent = null;
            loadScoresFailedEvent = null;
            saveSnapshotSucceededEvent = null;
            saveSnapshotFailedEvent = null;
            loadSnapshotSucceededEvent = null;
            loadSnapshotFailedEvent = null;
        }
    }

    public static class PlayGameServices {
        private const string DefaultPlayerId = "player-1";
        private const string DefaultDisplayName = "Player";
        private const string NotSignedIn = "Not signed in";

        private class Entry {
            public string playerId;
            public string displayName;
            public long score;
        }

        private static bool signedIn;
        private static string playerId = DefaultPlayerId;
        private static string displayName = DefaultDisplayName;
        // Leaderboard id -> one entry per player, in first-submission order.
        private static readonly Dictionary<string, List<Entry>> boards = new Dictionary<string, List<Entry>>();
        private static readonly Dictionary<string, byte[]> snapshots = new Dictionary<string, byte[]>();

        public static void enableDebugLog(bool s) {
        }

        public static void init(string clientId, bool requestAppStateScope, bool fetchMetadataAfterAuthentication = true, bool pauseUnityWhileShowingFullScreenViews = true) {
        }

        /// <summary>Next frame: signed in, then authenticationSucceededEvent(player id).</summary>
        public static void authenticate() {
            UnityEngine.EngineLoop.Later(() => {
                signedIn = true;
                GPGManager.RaiseAuthenticationSucceeded(playerId);
            });
        }

        /// <summary>Same as authenticate(): succeeds on the next frame.</summary>
        public static void attemptSilentAuthentication() {
            authenticate();
        }

        public static bool isSignedIn() {
            return signedIn;
        }

        public static void signOut() {
            signedIn = false;
        }

        /// <summary>
        /// Keeps the player's best score on the board. Next frame: submitScoreSucceededEvent(id, metadata
        /// with "score" (long) and "newBest" (bool)), or submitScoreFailedEvent(id, error) when signed out
        /// or while testSubmitError is set.
        /// </summary>
        public static void submitScore(string leaderboardId, long score, string scoreTag = "") {
            if (!signedIn || testSubmitError != null) {
                string error = signedIn ? testSubmitError : NotSignedIn;
                UnityEngine.EngineLoop.Later(() => GPGManager.RaiseSubmitScoreFailed(leaderboardId, error));
                return;
            }

            List<Entry> board;
            if (!boards.TryGetValue(leaderboardId ?? string.Empty, out board)) {
                board = new List<Entry>();
                boards[leaderboardId ?? string.Empty] = board;
            }
            Entry entry = board.Find(x => x.playerId == playerId);
            bool newBest = false;
            if (entry == null) {
                board.Add(new Entry { playerId = playerId, displayName = displayName, score = score });
                newBest = true;
            }
            else if (score > entry.score) {
                entry.score = score;
                entry.displayName = displayName;
                newBest = true;
            }

            Dictionary<string, object> metadata = new Dictionary<string, object> {
                { "score", score },
                { "newBest", newBest }
            };
            UnityEngine.EngineLoop.Later(() => GPGManager.RaiseSubmitScoreSucceeded(leaderboardId, metadata));
        }

        /// <summary>
        /// Next frame: loadScoresSucceededEvent with every score of the board, highest first, ranks 1, 2, 3...
        /// (equal scores keep submission order); empty list for an unknown board. loadScoresFailedEvent
        /// when signed out. The time scope and the social/window flags are ignored.
        /// </summary>
        public static void loadScoresForLeaderboard(string leaderboardId, GPGLeaderboardTimeScope timeScope, bool isSocial, bool personalWindow) {
            if (!signedIn) {
                UnityEngine.EngineLoop.Later(() => GPGManager.RaiseLoadScoresFailed(leaderboardId, NotSignedIn));
                return;
            }

            List<Entry> board;
            boards.TryGetValue(leaderboardId ?? string.Empty, out board);
            List<GPGScore> scores = new List<GPGScore>();
            if (board != null) {
                // OrderByDescending is stable: equal scores keep submission order.
                foreach (Entry e in board.OrderByDescending(x => x.score))
                    scores.Add(new GPGScore(scores.Count + 1, e.score, e.playerId, e.displayName));
            }
            UnityEngine.EngineLoop.Later(() => GPGManager.RaiseLoadScoresSucceeded(scores));
        }

        /// <summary>
        /// Stores a copy of the bytes under the name. Next frame: saveSnapshotSucceededEvent, or
        /// saveSnapshotFailedEvent(error) when signed out or when the name is unknown and createIfMissing is false.
        /// </summary>
        public static void saveSnapshot(string snapshotName, bool createIfMissing, byte[] data, string description, GPGSnapshotConflictPolicy conflictPolicy = GPGSnapshotConflictPolicy.MOST_RECENTLY_MODIFIED) {
            string key = snapshotName ?? string.Empty;
            string error = null;
            if (!signedIn)
                error = NotSignedIn;
            else if (!createIfMissing && !snapshots.ContainsKey(key))
                error = "Snapshot not found: " + snapshotName;

            if (error != null) {
                UnityEngine.EngineLoop.Later(() => GPGManager.RaiseSaveSnapshotFailed(error));
                return;
            }

            snapshots[key] = data == null ? new byte[0] : (byte[])data.Clone();
            UnityEngine.EngineLoop.Later(GPGManager.RaiseSaveSnapshotSucceeded);
        }

        /// <summary>
        /// Next frame: loadSnapshotSucceededEvent with a copy of the saved bytes (a name never saved is
        /// opened as a new, empty snapshot, as the Saved Games open does), or loadSnapshotFailedEvent(error)
        /// when signed out.
        /// </summary>
        public static void loadSnapshot(string snapshotName) {
            byte[] data;
            if (!signedIn) {
                UnityEngine.EngineLoop.Later(() => GPGManager.RaiseLoadSnapshotFailed(NotSignedIn));
            }
            else {
                if (!snapshots.TryGetValue(snapshotName ?? string.Empty, out data))
                    snapshots[snapshotName ?? string.Empty] = data = new byte[0];
                GPGSnapshot snapshot = new GPGSnapshot((byte[])data.Clone());
                UnityEngine.EngineLoop.Later(() => GPGManager.RaiseLoadSnapshotSucceeded(snapshot));
            }
        }

        // ---- test hooks ----

        /// <summary>Test hook: the player who signs in, submits and saves from now on (default "player-1", "Player").</summary>
        public static void testSetPlayer(string playerId, string displayName) {
            PlayGameServices.playerId = playerId;
            PlayGameServices.displayName = displayName;
        }

        /// <summary>Test hook: while set, every submission fails with this error, as when the network is down.</summary>
        public static string testSubmitError;

        /// <summary>Test hook: signed out, default player, no scores, no snapshots, no GPGManager subscribers.</summary>
        public static void ResetForTests() {
            signedIn = false;
            playerId = DefaultPlayerId;
            displayName = DefaultDisplayName;
            testSubmitError = null;
            boards.Clear();
            snapshots.Clear();
            GPGManager.ClearSubscribers();
        }
    }
}
