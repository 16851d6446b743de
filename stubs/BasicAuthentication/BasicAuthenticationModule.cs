// Stand-in for IIS Windows authentication (not available under Mono's System.Web): reads
// "Authorization: Basic base64(DOMAIN\user:password)", checks it against the directory stand-in
// (System.DirectoryServices.AccountManagement stand-in, data in directory.txt) and signs the request in
// as "DOMAIN\user". Missing or wrong credentials leave the request anonymous; 401 answers get a
// WWW-Authenticate: Basic challenge.
using System;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Web;

namespace BasicAuthentication
{
    public class BasicAuthenticationModule : IHttpModule
    {
        public const string Realm = "SOLLALIO";

        public void Init(HttpApplication application)
        {
            application.AuthenticateRequest += OnAuthenticateRequest;
            application.EndRequest += OnEndRequest;
        }

        public void Dispose()
        {
        }

        private static void OnAuthenticateRequest(object sender, EventArgs e)
        {
            var context = ((HttpApplication)sender).Context;
            if (context.User != null && context.User.Identity != null && context.User.Identity.IsAuthenticated)
                return;

            string userName, password;
            if (!TryReadCredentials(context.Request.Headers["Authorization"], out userName, out password))
                return;

            var principal = SignIn(userName, password);
            if (principal == null)
                return;

            context.User = principal;
            Thread.CurrentPrincipal = principal;
        }

        private static void OnEndRequest(object sender, EventArgs e)
        {
            var response = ((HttpApplication)sender).Context.Response;
            if (response.StatusCode != 401 || response.Headers["WWW-Authenticate"] != null)
                return;
            try
            {
                response.AppendHeader("WWW-Authenticate", "Basic realm=\"" + Realm + "\"");
            }
            catch (HttpException)
            {
                // Headers already sent: the 401 goes out without the challenge.
            }
        }

        /// <summary>Splits "Basic base64(user:password)"; false when the header is absent or not Basic.</summary>
        internal static bool TryReadCredentials(string header, out string userName, out string password)
        {
            userName = password = null;
            if (string.IsNullOrWhiteSpace(header))
                return false;

            header = header.Trim();
            const string scheme = "Basic ";
            if (!header.StartsWith(scheme, StringComparison.OrdinalIgnoreCase))
                return false;

            string decoded;
            try
            {
                decoded = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(scheme.Length).Trim()));
            }
            catch (FormatException)
            {
                return false;
            }

            var colon = decoded.IndexOf(':');
            if (colon <= 0)
                return false;
            userName = decoded.Substring(0, colon);
            password = decoded.Substring(colon + 1);
            return true;
        }

        /// <summary>
        /// The signed-in principal for "DOMAIN\user" (or a bare user name found in exactly one domain)
        /// with the right password, named with the directory's spelling; null otherwise.
        /// </summary>
        internal static IPrincipal SignIn(string userName, string password)
        {
            var slash = userName.IndexOf('\\');
            var domain = slash > 0 ? userName.Substring(0, slash) : null;

            using (var directory = new PrincipalContext(ContextType.Domain, domain))
            {
                if (!directory.ValidateCredentials(userName, password))
                    return null;

                using (var user = UserPrincipal.FindByIdentity(directory, IdentityType.SamAccountName, userName))
                {
                    if (user == null)
                        return null;

                    var accountName = DomainOf(user.DistinguishedName) + "\\" + user.SamAccountName;
                    return new GenericPrincipal(new GenericIdentity(accountName, "Basic"), new string[0]);
                }
            }
        }

        /// <summary>The first DC= value of a distinguished name, e.g. NA for ...,DC=NA,DC=SOLLALIO,DC=COM.</summary>
        private static string DomainOf(string distinguishedName)
        {
            var part = distinguishedName.Split(',')
                .Select(p => p.Trim())
                .FirstOrDefault(p => p.StartsWith("DC=", StringComparison.OrdinalIgnoreCase));
            return part == null ? string.Empty : part.Substring(3);
        }
    }
}
