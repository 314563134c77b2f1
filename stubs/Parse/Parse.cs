// Stand-in for the Parse SDK (the game's server; not on this machine): a server kept in memory for the process,
// one table of saved objects per class name. Calls answer with completed Tasks; a failure is a ParseException with
// the server's error code (ObjectNotFound for a missing object or a wrong login, UsernameTaken on sign-up); only a
// test may make the Facebook login fail as a network failure would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace Parse
{
    public class ParseException : Exception
    {
        /// <summary>
        /// Only three error codes are defined here; the SDK's enum has many more, such as
        /// ConnectionFailed.
        /// </summary>
        public enum ErrorCode { OtherCause = -1, ObjectNotFound = 101, UsernameTaken = 202 }

        public ErrorCode Code { get; private set; }

        public ParseException(ErrorCode code, string message) : base(message)
        {
            Code = code;
        }
    }

    /// <summary>The server's tables: saved fields by object id, by class name. Saved pointers are kept as Pointer.</summary>
    internal static class ParseServer
    {
        internal sealed class Pointer
        {
            internal string className;
            internal string id;
        }

        internal static readonly Dictionary<string, Dictionary<string, Dictionary<string, object>>> Tables =
            new Dictionary<string, Dictionary<string, Dictionary<string, object>>>();
        internal static readonly Dictionary<string, string> Passwords = new Dictionary<string, string>();
        internal static readonly Dictionary<string, string> UserIdsByFacebookId = new Dictionary<string, string>();
        private static int _lastId;

        internal static Dictionary<string, Dictionary<string, object>> Table(string className)
        {
            Dictionary<string, Dictionary<string, object>> table;
            if (!Tables.TryGetValue(className, out table))
                Tables[className] = table = new Dictionary<string, Dictionary<string, object>>();
            return table;
        }

        internal static string NewId()
        {
            // Ids count up as 0000000001, 0000000002 and so on, one per saved object or user; the
            // real server gives random ten-character alphanumeric ids.
            return (++_lastId).ToString("D10");
        }

        internal static ParseException NotFound(string message)
        {
            return new ParseException(ParseException.ErrorCode.ObjectNotFound, message);
        }

        internal static object ToServer(object value)
        {
            var obj = value as ParseObject;
            if (obj != null)
                return new Pointer { className = obj.ClassName, id = obj.ObjectId };
            if (value is IList && !(value is Array))
                return ((IList)value).Cast<object>().Select(ToServer).ToList();
            return value;
        }

        internal static object FromServer(object value)
        {
            var pointer = value as Pointer;
            if (pointer != null)
                return ParseObject.CreateWithoutData(pointer.className, pointer.id);
            var list = value as List<object>;
            if (list != null)
                return list.Select(FromServer).ToList();
            return value;
        }
    }

    public class ParseObject
    {
        private readonly Dictionary<string, object> _data = new Dictionary<string, object>();
        private bool _dirty = true;

        public ParseObject(string className)
        {
            ClassName = className;
        }

        public string ClassName { get; private set; }
        public string ObjectId { get; internal set; }
        public bool IsDirty { get { return _dirty; } }

        public object this[string key]
        {
            get { return _data[key]; }
            set { _data[key] = value; _dirty = true; }
        }

        public bool ContainsKey(string key)
        {
            return _data.ContainsKey(key);
        }

        /// <summary>Throws KeyNotFoundException when the field is missing, as the real SDK does.</summary>
        public T Get<T>(string key)
        {
            return Convert<T>(_data[key]);
        }

        public bool TryGetValue<T>(string key, out T result)
        {
            object value;
            if (_data.TryGetValue(key, out value))
            {
                try
                {
                    result = Convert<T>(value);
                    return true;
                }
                catch (Exception e) when (e is InvalidCastException || e is FormatException) { }
            }
            result = default(T);
            return false;
        }

        public void AddToList(string key, object value)
        {
            object old;
            var list = _data.TryGetValue(key, out old) && old is IList ? ((IList)old).Cast<object>().ToList() : new List<object>();
            list.Add(value);
            this[key] = list;
        }

        public Task SaveAsync()
        {
            var table = ParseServer.Table(ClassName);
            if (ObjectId == null)
                ObjectId = ParseServer.NewId();
            else if (!table.ContainsKey(ObjectId))
                return Task.FromException(ParseServer.NotFound("Object not found for update."));
            // The saved row becomes exactly these fields. The SDK sends only changed fields, so a
            // field set on the server by another client survives there but is lost here.
            table[ObjectId] = _data.ToDictionary(p => p.Key, p => ParseServer.ToServer(p.Value));
            _dirty = false;
            return Task.CompletedTask;
        }

        public Task<ParseObject> FetchAsync()
        {
            if (!Load())
                return Task.FromException<ParseObject>(ParseServer.NotFound("Object not found."));
            return Task.FromResult(this);
        }

        public Task DeleteAsync()
        {
            if (ObjectId == null || !ParseServer.Table(ClassName).Remove(ObjectId))
                return Task.FromException(ParseServer.NotFound("Object not found for delete."));
            return Task.CompletedTask;
        }

        public static ParseQuery<ParseObject> GetQuery(string className)
        {
            return new ParseQuery<ParseObject>(className);
        }

        /// <summary>Fails as a whole, changing nothing, when any of the objects is not on the server.</summary>
        public static Task<IEnumerable<T>> FetchAllAsync<T>(IEnumerable<T> objects) where T : ParseObject
        {
            var list = objects.ToList();
            if (list.Any(o => o.ObjectId == null || !ParseServer.Table(o.ClassName).ContainsKey(o.ObjectId)))
                return Task.FromException<IEnumerable<T>>(ParseServer.NotFound("Object not found."));
            foreach (var o in list)
                o.Load();
            return Task.FromResult<IEnumerable<T>>(list);
        }

        internal static ParseObject CreateWithoutData(string className, string id)
        {
            var obj = className == ParseUser.kClassName ? new ParseUser() : new ParseObject(className);
            obj.ObjectId = id;
            obj._dirty = false;
            return obj;
        }

        /// <summary>Replaces the fields with the saved ones; false when the object is not on the server.</summary>
        internal bool Load()
        {
            Dictionary<string, object> saved;
            if (ObjectId == null || !ParseServer.Table(ClassName).TryGetValue(ObjectId, out saved))
                return false;
            _data.Clear();
            foreach (var p in saved)
                _data[p.Key] = ParseServer.FromServer(p.Value);
            _dirty = false;
            return true;
        }

        private static T Convert<T>(object value)
        {
            if (value is T)
                return (T)value;
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(typeof(T)))
                return (T)System.Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
            throw new InvalidCastException("Cannot read " + (value == null ? "null" : value.GetType().Name) + " as " + typeof(T).Name);
        }
    }

    public class ParseUser : ParseObject
    {
        internal const string kClassName = "_User";

        public ParseUser() : base(kClassName) { }

        public static ParseUser CurrentUser { get; internal set; }

        public static ParseQuery<ParseUser> Query { get { return new ParseQuery<ParseUser>(kClassName); } }

        public string Username
        {
            get { return ContainsKey("username") ? Get<string>("username") : null; }
            set { this["username"] = value; }
        }

        /// <summary>Sent with SignUpAsync; never one of the user's fields.</summary>
        public string Password { get; set; }

        public bool IsAuthenticated { get { return CurrentUser == this && ObjectId != null; } }

        public Task SignUpAsync()
        {
            // No username or password is required here; the SDK refuses such a sign-up
            // (UsernameMissing, PasswordMissing).
            if (ParseServer.Table(kClassName).Values.Any(u => Equals(u.GetValueOrDefault("username"), Username)))
                return Task.FromException(new ParseException(ParseException.ErrorCode.UsernameTaken, "Account already exists for this username."));
            SaveAsync();
            ParseServer.Passwords[ObjectId] = Password;
            CurrentUser = this;
            return Task.CompletedTask;
        }

        public static Task<ParseUser> LogInAsync(string username, string password)
        {
            foreach (var row in ParseServer.Table(kClassName))
            {
                string saved;
                if (Equals(row.Value.GetValueOrDefault("username"), username)
                    && ParseServer.Passwords.TryGetValue(row.Key, out saved) && saved == password)
                    return Task.FromResult(LogInAs(row.Key));
            }
            return Task.FromException<ParseUser>(ParseServer.NotFound("invalid login parameters"));
        }

        public static Task LogOutAsync()
        {
            CurrentUser = null;
            return Task.CompletedTask;
        }

        internal static ParseUser LogInAs(string id)
        {
            var user = (ParseUser)CreateWithoutData(kClassName, id);
            user.Load();
            CurrentUser = user;
            return user;
        }
    }

    public static class ParseFacebookUtils
    {
        /// <summary>Set by a test: while set, logins fail with this exception.</summary>
        public static Exception TestFailure;

        /// <summary>A Facebook id seen before logs its user in again; a new one signs up a new user linked to it.</summary>
        public static Task<ParseUser> LogInAsync(string facebookId, string accessToken, DateTime expiration)
        {
            if (TestFailure != null)
                return Task.FromException<ParseUser>(TestFailure);
            string id;
            if (ParseServer.UserIdsByFacebookId.TryGetValue(facebookId, out id) && ParseServer.Table(ParseUser.kClassName).ContainsKey(id))
                return Task.FromResult(ParseUser.LogInAs(id));
            // The new user is saved with no fields here; the server gives a user created by a
            // third-party login a generated username.
            var user = new ParseUser();
            user.SaveAsync();
            ParseServer.UserIdsByFacebookId[facebookId] = user.ObjectId;
            ParseUser.CurrentUser = user;
            return Task.FromResult(user);
        }
    }

    public class ParseQuery<T> where T : ParseObject
    {
        private readonly string _className;
        private readonly List<Func<Dictionary<string, object>, bool>> _conditions;

        internal ParseQuery(string className) : this(className, new List<Func<Dictionary<string, object>, bool>>()) { }

        private ParseQuery(string className, List<Func<Dictionary<string, object>, bool>> conditions)
        {
            _className = className;
            _conditions = conditions;
        }

        public ParseQuery<T> WhereContainedIn<TIn>(string key, IEnumerable<TIn> values)
        {
            var wanted = values.Cast<object>().ToList();
            var conditions = new List<Func<Dictionary<string, object>, bool>>(_conditions);
            // Values are compared by Equals against the stored form, so a wanted ParseObject never
            // matches a saved Pointer and a list field never matches; the server matches pointers
            // by class and id, and an array field when any element is wanted.
            conditions.Add(row => row.ContainsKey(key) && wanted.Contains(row[key]));
            return new ParseQuery<T>(_className, conditions);
        }

        public Task<IEnumerable<T>> FindAsync()
        {
            // Every matching row comes back here; the server returns at most 100 unless a limit is
            // set.
            var found = ParseServer.Table(_className)
                .Where(row => _conditions.All(c => c(row.Value)))
                .Select(row =>
                {
                    var obj = (T)ParseObject.CreateWithoutData(_className, row.Key);
                    obj.Load();
                    return obj;
                })
                .ToList();
            return Task.FromResult<IEnumerable<T>>(found);
        }
    }
}
