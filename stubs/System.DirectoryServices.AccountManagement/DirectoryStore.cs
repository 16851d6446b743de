// Stand-in for System.DirectoryServices.AccountManagement (absent from Mono): the internal store that
// replaces Active Directory. It reads accounts and groups from the plain data file directory.txt
// (format documented at the top of that file) and reloads it when the file changes.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Principal;

namespace System.DirectoryServices.AccountManagement
{
    internal enum AccountKind
    {
        User,
        Group,
    }

    internal sealed class DirectoryAccount
    {
        public AccountKind Kind;
        public string SamAccountName;
        public string Domain;
        public int Rid;
        public SecurityIdentifier Sid;
        public string GivenName;
        public string Name;
        public string EmailAddress;
        public string DistinguishedName;
        public string Password;
        public readonly List<DirectoryAccount> Members = new List<DirectoryAccount>();
        public readonly List<DirectoryAccount> MemberOf = new List<DirectoryAccount>();
        internal string[] MemberRefs = new string[0];
        internal int LineNumber;
    }

    internal sealed class DirectoryStore
    {
        public const string EnvironmentVariable = "DIRECTORY_STANDIN_FILE";
        public const string FileName = "directory.txt";
        /// <summary>
        /// Every account's SID is this fixed prefix plus its rid, whichever DC= domain the account
        /// is in, unlike Active Directory, where each domain has its own SID prefix.
        /// </summary>
        public const string SidPrefix = "S-1-5-21-1000-1000-1000-";

        private static readonly object Gate = new object();
        private static DirectoryStore _cached;
        private static string _cachedPath;
        private static DateTime _cachedStamp;

        private readonly List<DirectoryAccount> _accounts;

        private DirectoryStore(List<DirectoryAccount> accounts)
        {
            _accounts = accounts;
        }

        public IEnumerable<DirectoryAccount> Accounts => _accounts;

        /// <summary>The data of the located file, read again whenever the file has changed.</summary>
        public static DirectoryStore Current
        {
            get
            {
                var path = LocateFile();
                var stamp = File.GetLastWriteTimeUtc(path);
                lock (Gate)
                {
                    if (_cached == null || _cachedPath != path || _cachedStamp != stamp)
                    {
                        _cached = Load(path);
                        _cachedPath = path;
                        _cachedStamp = stamp;
                    }
                    return _cached;
                }
            }
        }

        /// <summary>
        /// DIRECTORY_STANDIN_FILE if set; else directory.txt in the application base folder, in its bin
        /// folder, or beside this assembly, whichever exists first.
        /// </summary>
        public static string LocateFile()
        {
            var fromEnvironment = Environment.GetEnvironmentVariable(EnvironmentVariable);
            if (!string.IsNullOrWhiteSpace(fromEnvironment))
            {
                if (!File.Exists(fromEnvironment))
                    throw new FileNotFoundException(
                        "Directory stand-in: the file named by " + EnvironmentVariable + " does not exist.", fromEnvironment);
                return Path.GetFullPath(fromEnvironment);
            }

            var candidates = new List<string>();
            var baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            if (!string.IsNullOrEmpty(baseDirectory))
            {
                candidates.Add(Path.Combine(baseDirectory, FileName));
                candidates.Add(Path.Combine(Path.Combine(baseDirectory, "bin"), FileName));
            }
            var assemblyLocation = typeof(DirectoryStore).Assembly.Location;
            if (!string.IsNullOrEmpty(assemblyLocation))
                candidates.Add(Path.Combine(Path.GetDirectoryName(assemblyLocation), FileName));

            candidates = candidates.Distinct(StringComparer.Ordinal).ToList();
            foreach (var candidate in candidates)
            {
                if (File.Exists(candidate))
                    return Path.GetFullPath(candidate);
            }

            throw new FileNotFoundException(
                "Directory stand-in: no " + FileName + " found. Set " + EnvironmentVariable + " or place the file in one of: "
                + string.Join("; ", candidates), FileName);
        }

        public static DirectoryStore Load(string path)
        {
            var accounts = new List<DirectoryAccount>();
            var byKey = new Dictionary<string, DirectoryAccount>(StringComparer.OrdinalIgnoreCase);
            var rids = new HashSet<int>();
            var lineNumber = 0;

            foreach (var rawLine in File.ReadAllLines(path))
            {
                lineNumber++;
                var line = rawLine.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;

                var account = ParseLine(line, path, lineNumber);
                var key = account.Domain + "\\" + account.SamAccountName;
                if (byKey.ContainsKey(key))
                    throw Error(path, lineNumber, "account " + key + " is defined twice");
                if (!rids.Add(account.Rid))
                    throw Error(path, lineNumber, "rid " + account.Rid + " is used twice");
                byKey.Add(key, account);
                accounts.Add(account);
            }

            foreach (var group in accounts.Where(a => a.Kind == AccountKind.Group))
            {
                foreach (var memberRef in group.MemberRefs)
                {
                    DirectoryAccount member;
                    if (!byKey.TryGetValue(memberRef, out member))
                        throw Error(path, group.LineNumber, "member " + memberRef + " is not defined in the file");
                    if (!group.Members.Contains(member))
                    {
                        group.Members.Add(member);
                        member.MemberOf.Add(group);
                    }
                }
            }

            return new DirectoryStore(accounts);
        }

        private static DirectoryAccount ParseLine(string line, string path, int lineNumber)
        {
            var kind = line.Split(new[] { '|' }, 2)[0].Trim().ToLowerInvariant();
            string[] fields;
            var account = new DirectoryAccount { LineNumber = lineNumber };

            if (kind == "user")
            {
                fields = line.Split(new[] { '|' }, 8);
                if (fields.Length != 8)
                    throw Error(path, lineNumber, "a user line needs 8 fields");
                account.Kind = AccountKind.User;
                account.GivenName = NullIfEmpty(fields[3].Trim());
                account.Name = fields[4].Trim();
                account.EmailAddress = NullIfEmpty(fields[5].Trim());
                account.DistinguishedName = NormalizeDn(fields[6]);
                account.Password = fields[7].Trim();
            }
            else if (kind == "group")
            {
                fields = line.Split('|');
                if (fields.Length != 6)
                    throw Error(path, lineNumber, "a group line needs 6 fields");
                account.Kind = AccountKind.Group;
                account.Name = fields[3].Trim();
                account.DistinguishedName = NormalizeDn(fields[4]);
                account.MemberRefs = fields[5].Split(',').Select(m => m.Trim()).Where(m => m.Length > 0).ToArray();
                // Members are written as DOMAIN\samAccountName and resolved against the file's own
                // accounts, whereas an Active Directory group's member attribute holds
                // distinguished names; a reference with no backslash, or with nothing before it,
                // is rejected.
                if (account.MemberRefs.Any(m => m.IndexOf('\\') <= 0))
                    throw Error(path, lineNumber, "members must be written DOMAIN\\samAccountName");
            }
            else
            {
                throw Error(path, lineNumber, "a line must start with 'user' or 'group'");
            }

            account.SamAccountName = fields[1].Trim();
            if (account.SamAccountName.Length == 0 || account.SamAccountName.IndexOf('\\') >= 0)
                throw Error(path, lineNumber, "samAccountName is empty or contains '\\'");
            if (!int.TryParse(fields[2].Trim(), out account.Rid) || account.Rid <= 0)
                throw Error(path, lineNumber, "rid must be a positive number");
            account.Sid = new SecurityIdentifier(SidPrefix + account.Rid);
            account.Domain = FirstDomainComponent(account.DistinguishedName);
            if (account.Domain == null)
                throw Error(path, lineNumber, "distinguishedName has no DC= part");
            return account;
        }

        /// <summary>Removes the spaces around the parts of a distinguished name.</summary>
        public static string NormalizeDn(string dn)
        {
            if (dn == null)
                return null;
            return string.Join(",", dn.Split(',').Select(part =>
            {
                var pieces = part.Split(new[] { '=' }, 2);
                return pieces.Length == 2 ? pieces[0].Trim() + "=" + pieces[1].Trim() : part.Trim();
            }));
        }

        /// <summary>The value of the first DC= part: the NetBIOS-style domain of the account.</summary>
        public static string FirstDomainComponent(string dn)
        {
            // The domain is the first DC= component, so CN=Ann,OU=Staff,DC=corp,DC=example gives
            // corp; in Active Directory the NetBIOS domain name is set separately and need not
            // equal that component.
            foreach (var part in dn.Split(','))
            {
                if (part.StartsWith("DC=", StringComparison.OrdinalIgnoreCase))
                    return part.Substring(3);
            }
            return null;
        }

        private static string NullIfEmpty(string value) => value.Length == 0 ? null : value;

        private static FormatException Error(string path, int lineNumber, string message) =>
            new FormatException("Directory stand-in: " + path + " line " + lineNumber + ": " + message + ".");
    }
}
