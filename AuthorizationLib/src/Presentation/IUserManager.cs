using System;
using System.Collections.Generic;
using AuthorizationLib.Models;

namespace AuthorizationLib.Presentation
{
    /// <summary>
    /// A user can be found by three keys: a generated Guid, a database int ID and a user name. The
    /// GetUser and DeleteUser overloads differ only by argument type, so the static type of the
    /// argument picks which key is used. For example, passing an int where a Guid was meant
    /// silently runs the database ID lookup.
    /// </summary>
    public interface IUserManager
    {
        /// <summary>
        /// Update the current user's authentication password.
        /// 
        /// Args:
        ///   username: The username of the user to use when authenticating this action.           
        ///   oldPassword: Old plain text password used to authenticate this user.
        ///   newPassword: New plain text password to store for this user. Password rules 
        ///                must be established.
        ///   
        /// Return:
        ///   True if the user was successfully updated.
        /// </summary>
        bool ChangePassword(string username, string oldPassword, string newPassword);

        /// <summary>
        /// Create a new User.
        /// 
        /// If we are to use this method, all business logic must be executed prior to calling this method.
        /// Such example would would be to ensure user information is valid and certain data is not null.        
        /// </summary>
        User CreateUser(User user, string password);

        /// <summary>
        /// Delete a User.
        /// 
        /// Args:
        ///     guidId: The guid ID that represents the User API resource.
        /// 
        /// Return:
        ///     True if the delete was successful.
        /// </summary>
        bool DeleteUser(Guid guidId);

        /// <summary>
        /// Delete a User.
        /// 
        /// Args:
        ///     username: The username that represents the User API resource.
        ///     deleteAllRelatedData: When true, will delete all information related to this user.
        ///     
        /// Return:
        ///     True if the delete was successful.
        /// </summary>
        bool DeleteUser(string username, bool deleteAllRelatedData);
        
        /// <summary>
        /// The payroll token names a payroll database. IsUserAuthorized and LogRequestInfo take the
        /// same token, so one token value ties authorization, request logging and this lookup to
        /// the same database.
        /// </summary>
        PayrollDatabase GetPayrollDatabaseByToken(string payrollToken);

        /// <summary>
        /// Get a specific user based on a generated GUID.
        /// </summary>
        User GetUser(Guid guidId);

        /// <summary>
        /// Get a specific user based on their database ID.
        /// </summary>
        User GetUser(int userId);

        /// <summary>
        /// Get a specific user based on their user name.
        /// </summary>
        User GetUser(string userName);

        /// <summary>
        /// This takes a whole User rather than a key, unlike the GetUser overloads. Which field of
        /// it identifies the user is up to the implementation.
        /// </summary>
        IEnumerable<Group> GetUserGroups(User user);

        /// <summary>
        /// Get a list of all users.
        /// </summary>
        IEnumerable<User> GetUsers();

        /// <summary>
        /// Determine if the user is authorized to perform the action on the resource.        
        /// 
        /// Args:        
        ///   user: The user whose roles are checked (Any role the user has must have approval).
        ///   action: The optional action to perform such as Get, Create, Update, Delete (Used for AdminPortal).
        ///   resource: The name of the resource to perform the action on (Used for AdminPortal).
        /// </summary>
        bool IsUserAuthorized(User user, string action, string resource, string payrollToken);

        /// <summary>
        /// Create a log entry for all inbound requests.
        /// </summary>        
        void LogRequestInfo(string userName, DateTime timeStamp, string action, string sourceAddress, string resource, string headers, string urlParams, string statusCode, string payrollToken, Guid correlationId, string errorMessage = "");
                        
        /// <summary>
        /// Update a user.
        /// 
        /// Args:
        ///     guid: The user that is to updated.
        /// 
        /// Return:
        ///     A new copy of the updated user.
        /// </summary>
        User UpdateUser(Guid guid, User user);

        /// <summary>
        /// Notifications are keyed by int IDs, while users are addressed through Guid or name in
        /// most calls.
        /// </summary>
        IEnumerable<Notification> GetNotifications();

        /// <summary>
        /// The int argument here is a notification ID, not a user ID.
        /// </summary>
        Notification GetNotification(int notificationId);

        /// <summary>
        /// The returned Notification is what callers should keep, since the passed-in object is
        /// only the input.
        /// </summary>
        Notification CreateNotification(Notification notification);

        /// <summary>
        /// The bool result reports the outcome of the delete, matching the DeleteUser overloads.
        /// </summary>
        bool DeleteNotification(int notificationId);

        /// <summary>
        /// Attempts to retrieve a ClientServerConnection object using the provided API key.
        /// </summary>
        /// <param name="apiKey">The API key used to identify the client server connection.</param>
        /// <returns>
        /// Returns a ClientServerConnection object if a matching API key is found; otherwise, returns null.
        /// </returns>
        ClientServerConnection GetClientServerConnectionByApiKey(Guid apiKey);

        /// <summary>
        /// Creates and updates go through one call that takes a sequence and returns a sequence.
        /// Callers should work with the returned items rather than the ones they passed in.
        /// </summary>
        IEnumerable<ClientServerConnection> CreateUpdateClientServerConnections(IEnumerable<ClientServerConnection> clientServerConnections);

        /// <summary>
        /// Helper method to retrieve our unique User ID and Payroll Database ID combination for quick SignalR connection lookups
        /// </summary>
        /// <param name="userNames">List of usernames to pull details for</param>
        /// <returns>Tuple containing User ID as Item1 and Payroll Database ID as Item2</returns>
        List<Tuple<int, int>> GetUserAndPayrollDatabaseIds(List<string> userNames);

        /// <summary>
        /// Used for local development to determine whether a client should be allowed to interface with a SignalR Endpoint for Life/Verify Socket functionality to function
        /// </summary>
        /// <param name="endpointName">Endpoint the client is attempting to connect to</param>
        /// <returns>Boolean of True means the client is allowed to connect to the endpoint, False means the client is not allowed to connect to the endpoint and any connection attempts will be blocked</returns>
        bool GetBypassSignalRConfig(string endpointName);
    }
}
