// Stand-ins for Unity Gaming Services (Core, Authentication, Lobby, Relay): a game's server, kept
// in memory in this process. Every answer is a copy, as a server's would be.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Unity.Services.Authentication;
using Unity.Services.Lobbies.Models;
using Unity.Services.Relay.Models;

namespace Unity.Services.Core
{
    public static class UnityServices
    {
        /// <summary>
        /// Completes at once without doing anything, where the real call sets up the services the
        /// others depend on.
        /// </summary>
        public static Task InitializeAsync() => Task.CompletedTask;

        internal static string NewCode() => Guid.NewGuid().ToString("N").Substring(0, 6).ToUpperInvariant();
    }
}

namespace Unity.Services.Authentication
{
    public class AuthenticationService
    {
        public static AuthenticationService Instance { get; } = new AuthenticationService();
        public event Action SignedIn;
        public string PlayerId { get; private set; }

        // A new anonymous player each time.
        public Task SignInAnonymouslyAsync()
        {
            PlayerId = Guid.NewGuid().ToString("N");
            SignedIn?.Invoke();
            return Task.CompletedTask;
        }
    }
}

namespace Unity.Services.Lobbies
{
    public class LobbyServiceException : Exception
    {
        public LobbyServiceException(string message) : base(message) { }
    }

    public class LobbyService
    {
        public static LobbyService Instance { get; } = new LobbyService();
        private readonly List<Lobby> lobbies = new List<Lobby>();

        /// <summary>
        /// Null options, or options without Data, throw here. The real service accepts a lobby
        /// created with no options.
        /// </summary>
        public Task<Lobby> CreateLobbyAsync(string lobbyName, int maxPlayers, CreateLobbyOptions options)
        {
            var lobby = new Lobby
            {
                Id = Guid.NewGuid().ToString("N"),
                LobbyCode = Core.UnityServices.NewCode(),
                Name = lobbyName,
                MaxPlayers = maxPlayers,
                IsPrivate = options.IsPrivate == true,
                Data = new Dictionary<string, DataObject>(options.Data)
            };
            lobby.Players.Add(new Player { Id = AuthenticationService.Instance.PlayerId });
            lobbies.Add(lobby);
            return Answer(lobby);
        }

        public Task<Lobby> UpdateLobbyAsync(string lobbyId, UpdateLobbyOptions options)
        {
            Lobby lobby = Find(lobbyId);
            foreach (var pair in options.Data) lobby.Data[pair.Key] = pair.Value;
            if (options.IsPrivate.HasValue) lobby.IsPrivate = options.IsPrivate.Value;
            return Answer(lobby);
        }

        /// <summary>
        /// Lobbies here never go inactive, so a heartbeat only checks that the id exists. The real
        /// service needs heartbeats to keep a lobby active.
        /// </summary>
        public Task SendHeartbeatPingAsync(string lobbyId) => Answer(Find(lobbyId));

        public Task DeleteLobbyAsync(string lobbyId) => Task.FromResult(lobbies.Remove(Find(lobbyId)));

        public Task<Lobby> GetLobbyAsync(string lobbyId) => Answer(Find(lobbyId));

        public Task<Lobby> JoinLobbyByIdAsync(string lobbyId) => Join(Find(lobbyId));

        public Task<QueryResponse> QueryLobbiesAsync() =>
            Task.FromResult(new QueryResponse { Results = lobbies.Where(l => !l.IsPrivate).Select(l => l.Copy()).ToList() });

        public Task<Lobby> QuickJoinLobbyAsync() =>
            Join(lobbies.FirstOrDefault(l => !l.IsPrivate && l.Players.Count < l.MaxPlayers) ?? throw new LobbyServiceException("No lobby to join"));

        private Task<Lobby> Join(Lobby lobby)
        {
            if (lobby.Players.Count >= lobby.MaxPlayers) throw new LobbyServiceException("Lobby is full");
            lobby.Players.Add(new Player { Id = AuthenticationService.Instance.PlayerId });
            return Answer(lobby);
        }

        private Lobby Find(string lobbyId) => lobbies.Find(l => l.Id == lobbyId) ?? throw new LobbyServiceException("Lobby not found");

        private static Task<Lobby> Answer(Lobby lobby) => Task.FromResult(lobby.Copy());
    }
}

namespace Unity.Services.Lobbies.Models
{
    public class Lobby
    {
        public string Id, LobbyCode, Name;
        public int MaxPlayers;
        public bool IsPrivate;
        public List<Player> Players = new List<Player>();
        public Dictionary<string, DataObject> Data;

        internal Lobby Copy()
        {
            var copy = (Lobby)MemberwiseClone();
            copy.Players = new List<Player>(Players);
            copy.Data = new Dictionary<string, DataObject>(Data);
            return copy;
        }
    }

    public class Player
    {
        public string Id;
    }

    public class DataObject
    {
        public enum VisibilityOptions { Public, Member, Private }
        public enum IndexOptions { }

        public string Value;

        /// <summary>
        /// Visibility and index are dropped, so every member and every query sees all data. The
        /// real service hides Member and Private data from players not entitled to it.
        /// </summary>
        public DataObject(VisibilityOptions visibility, string value, IndexOptions index) => Value = value;
    }

    public class CreateLobbyOptions
    {
        public Dictionary<string, DataObject> Data;
        public bool? IsPrivate;
    }

    public class UpdateLobbyOptions
    {
        public Dictionary<string, DataObject> Data;
        public bool? IsPrivate;
    }

    public class QueryResponse
    {
        public List<Lobby> Results;
    }
}

namespace Unity.Services.Relay
{
    public class RelayServiceException : Exception
    {
        public RelayServiceException(string message) : base(message) { }
    }

    public class RelayService
    {
        public static RelayService Instance { get; } = new RelayService();
        private readonly Dictionary<string, Guid> codes = new Dictionary<string, Guid>();

        /// <summary>
        /// maxConnections is ignored here, where the real service caps the allocation's
        /// connections.
        /// </summary>
        public Task<Allocation> CreateAllocationAsync(int maxConnections) => Task.FromResult(new Allocation { AllocationId = Guid.NewGuid() });

        public Task<string> GetJoinCodeAsync(Guid allocationId)
        {
            string code = Core.UnityServices.NewCode();
            codes[code] = allocationId;
            return Task.FromResult(code);
        }

        // A join allocation of the host whose code it is.
        public Task<JoinAllocation> JoinAllocationAsync(string joinCode) =>
            codes.TryGetValue(joinCode, out Guid host) ? Task.FromResult(new JoinAllocation { hostAllocationId = host }) : throw new RelayServiceException("Join code not found");
    }
}

namespace Unity.Services.Relay.Models
{
    public class Allocation
    {
        public Guid AllocationId;
    }

    public class JoinAllocation
    {
        internal Guid hostAllocationId;
    }
}
