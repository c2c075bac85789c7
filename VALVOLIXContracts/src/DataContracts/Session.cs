/*
 * Holds the signed-in user's id, name and role together with the current server mode. The
 * constructor copies identity from a UserInfo and stores the system organization id only when a
 * user is given. Setting ServerMode updates IsOrganizationVisible first and then raises
 * ServerModeChanged with the old and new modes. Factory methods build the system session (id 0,
 * Admin) and the unknown session (id -1, None).
 */
using VALVOLIX.Contracts.EventArgs;
using System;
using VALVOLIX.Contracts.Enums;

namespace VALVOLIX.Contracts.DataContracts
{
    public sealed class Session
    {
        /// <summary>
        /// The mode in effect until ServerMode is first assigned.
        /// </summary>
        private ServerMode serverMode = ServerMode.Multitenancy;
        private readonly Guid? systemOrganizationId;


        public Session(UserInfo userInfo = null, Guid? systemOrganizationId = null)
        {
            if (userInfo == null)
            {
                // Without a user, UserId stays -1 and no system organization id is kept, so the
                // systemOrganizationId argument is ignored in this case.
                return;
            }

            UserId = userInfo.Id;
            UserName = userInfo.Name;
            UserRole = userInfo.Role;

            this.systemOrganizationId = systemOrganizationId;
        }


        public event EventHandler<ServerModeEventArgs> ServerModeChanged;


        public bool IsAdministrator
        {
            get
            {
                // HasFlag checks bits, so a combined role that contains Admin or AdminIdsMc counts
                // as administrator.
                return UserRole.HasFlag(UserRoles.Admin) ||
                       UserRole.HasFlag(UserRoles.AdminIdsMc);
            }
        }

        public bool IsOrganizationVisible { get; private set; }

        public ServerMode ServerMode
        {
            get { return serverMode; }
            set
            {
                // The old mode is captured before assignment so that handlers see both values;
                // assigning the same mode again still raises the event.
                var eventArgs = new ServerModeEventArgs
                {
                    OldServerMode = serverMode,
                    NewServerMode = value
                };

                serverMode = value;
                // Organizations are visible only in Multitenancy mode.
                IsOrganizationVisible = value == ServerMode.Multitenancy;

                OnServerModeChanged(eventArgs);
            }
        }

        public Guid SystemOrganizationId
        {
            get
            {
                if (!systemOrganizationId.HasValue)
                {
                    // Reading this without a stored id throws, so it is usable only on sessions
                    // built with both a user and an id.
                    throw new NullReferenceException();
                }

                return systemOrganizationId.Value;
            }
        }

        public string UserName { get; set; }
        /// <summary>
        /// -1 marks a session without an authenticated user; IsAuthenticatedUser tests exactly this
        /// value.
        /// </summary>
        public int UserId { get; set; } = -1;
        public UserRoles UserRole { get; set; }


        public static Session GetSystemSession()
        {
            // The initializer runs after the constructor has returned early for the missing user,
            // so these values are final.
            return new Session
            {
                UserId = 0,
                UserRole = UserRoles.Admin
            };
        }

        public static Session GetUnknownSession()
        {
            return new Session
            {
                UserId = -1,
                UserRole = UserRoles.None
            };
        }

        public bool IsAuthenticatedUser()
        {
            return UserId != -1;
        }

        public bool IsAuthorizedUser()
        {
            return UserRole != UserRoles.None;
        }

        private void OnServerModeChanged(ServerModeEventArgs eventArgs)
        {
            // With no subscribers the null-conditional call does nothing.
            ServerModeChanged?.Invoke(this, eventArgs);
        }
    }
}
