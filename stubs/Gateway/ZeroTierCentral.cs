// Stands in for the BLL mini gateway's side of ZeroTier: the Central API's member authorisation the app posts to, and the members it records.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace Gateway
{
    /// <summary>
    /// ZeroTier Central as far as the app uses it: "POST api/network/{network}/member/{member}"
    /// with "Authorization: Bearer {token}" and a JSON body whose config.authorized sets the
    /// member's authorisation. The members are kept in a JSON file (one object per member:
    /// networkId, nodeId, authorized, ipAssignments, lastAuthorizedTime). An authorised member gets
    /// the configured address, which the gateway's zt interface then shows.
    /// Answers: 200 with the member's JSON; 401 for a missing or wrong token; 404 for another
    /// network or a member id that is not 10 hex digits; 400 for a body that is not JSON.
    /// </summary>
    public class ZeroTierCentral
    {
        /// <summary>
        /// Only the unversioned path matches, so a request to /api/v1/network/..., the form Central
        /// also serves, gets 404 here.
        /// </summary>
        static readonly Regex MemberPath = new Regex("^/api/network/([^/]+)/member/([^/]*)/?$");
        static readonly Regex MemberId = new Regex("^[0-9a-fA-F]{10}$");

        readonly GatewayOptions options;
        readonly object storeSync = new object();
        HttpListener listener;

        public ZeroTierCentral(GatewayOptions options)
        {
            this.options = options;
        }

        /// <summary>
        /// The endpoint is served over plain HTTP on the configured address, while Central itself
        /// is reached over HTTPS.
        /// </summary>
        public string Prefix => "http://" + options.Address + ":" + options.ZeroTierPort + "/";

        public void Start(CancellationToken cancel)
        {
            listener = new HttpListener();
            listener.Prefixes.Add(Prefix);
            listener.Start();
            cancel.Register(() =>
            {
                try { listener.Stop(); } catch (Exception) { }
            });
            _ = Task.Run(async () =>
            {
                while (!cancel.IsCancellationRequested)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = await listener.GetContextAsync();
                    }
                    catch (Exception)
                    {
                        break;
                    }
                    _ = Task.Run(() => Handle(context));
                }
            });
        }

        /// <summary>
        /// The address of an authorised member of the network, null otherwise.
        /// </summary>
        public string AssignedAddress(string network, string member)
        {
            JsonObject m = Find(LoadMembers(), network, member);
            if (m == null || m["authorized"]?.GetValue<bool>() != true)
            {
                return null;
            }
            JsonArray ips = m["ipAssignments"] as JsonArray;
            return ips != null && ips.Count > 0 ? ips[0].GetValue<string>() : null;
        }

        void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            int status;
            JsonObject answer;
            try
            {
                string body;
                using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }
                Log.Write("ZT", request.HttpMethod + " " + request.Url.AbsolutePath + " " + body);
                (status, answer) = Answer(request.HttpMethod, request.Url.AbsolutePath, request.Headers["Authorization"], body);
            }
            catch (Exception ex)
            {
                status = 500;
                answer = new JsonObject { ["message"] = ex.Message };
            }

            try
            {
                byte[] bytes = Encoding.UTF8.GetBytes(answer.ToJsonString());
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception)
            {
            }
        }

        (int, JsonObject) Answer(string method, string path, string authorization, string body)
        {
            Match match = MemberPath.Match(path);
            if (!match.Success)
            {
                return (404, new JsonObject { ["message"] = "not found" });
            }
            // Only the exact "Bearer <token>" header passes, so the "token <token>" form that
            // Central also accepts gets 401 here.
            if (authorization != "Bearer " + options.ZeroTierToken)
            {
                return (401, new JsonObject { ["message"] = "unauthorized" });
            }
            string network = match.Groups[1].Value;
            string member = match.Groups[2].Value.ToLowerInvariant();
            if (network != options.ZeroTierNetworkId || !MemberId.IsMatch(member))
            {
                return (404, new JsonObject { ["message"] = "network or member not found" });
            }
            // Only POST is served, so a GET of a member, which Central answers with the member
            // object, gets 405 here.
            if (method != "POST")
            {
                return (405, new JsonObject { ["message"] = "method not allowed" });
            }

            bool? authorized = null;
            if (body.Trim() != "")
            {
                JsonNode parsed;
                try
                {
                    parsed = JsonNode.Parse(body);
                }
                catch (JsonException)
                {
                    return (400, new JsonObject { ["message"] = "invalid JSON" });
                }
                JsonNode flag = parsed?["config"]?["authorized"];
                if (flag != null && flag.GetValueKind() is JsonValueKind.True or JsonValueKind.False)
                {
                    authorized = flag.GetValue<bool>();
                }
            }

            lock (storeSync)
            {
                JsonArray members = LoadMembers();
                JsonObject m = Find(members, network, member);
                if (m == null)
                {
                    m = new JsonObject
                    {
                        ["networkId"] = network,
                        ["nodeId"] = member,
                        ["authorized"] = false,
                        ["ipAssignments"] = new JsonArray(),
                    };
                    members.Add(m);
                }
                if (authorized.HasValue)
                {
                    m["authorized"] = authorized.Value;
                    m["ipAssignments"] = authorized.Value ? new JsonArray(options.ZeroTierIp) : new JsonArray();
                    if (authorized.Value)
                    {
                        m["lastAuthorizedTime"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                    }
                    Log.Write("ZT", "member " + member + " of " + network + (authorized.Value ? " authorised" : " deauthorised"));
                }
                SaveMembers(members);

                // The reply carries only these fields, a small part of the member object that
                // Central returns.
                JsonObject reply = new JsonObject
                {
                    ["id"] = network + "-" + member,
                    ["networkId"] = network,
                    ["nodeId"] = member,
                    ["config"] = new JsonObject
                    {
                        ["authorized"] = m["authorized"].GetValue<bool>(),
                        ["ipAssignments"] = m["ipAssignments"].DeepClone(),
                    },
                };
                return (200, reply);
            }
        }

        static JsonObject Find(JsonArray members, string network, string member)
        {
            foreach (JsonNode node in members)
            {
                if (node is JsonObject m && (string)m["networkId"] == network && (string)m["nodeId"] == member)
                {
                    return m;
                }
            }
            return null;
        }

        JsonArray LoadMembers()
        {
            lock (storeSync)
            {
                if (!File.Exists(options.CentralStore))
                {
                    return new JsonArray();
                }
                return JsonNode.Parse(File.ReadAllText(options.CentralStore)) as JsonArray ?? new JsonArray();
            }
        }

        void SaveMembers(JsonArray members)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(options.CentralStore));
            File.WriteAllText(options.CentralStore, members.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
        }
    }
}
