// Stand-in for the Galvorio storage array (not on this machine): the array's objects in memory,
// seeded from a JSON file, and the REST calls of ../shared/array-api.md worked on them. Objects
// are kept as JSON with string fields; the links between hosts, host groups, mapping views and
// LUN groups are kept apart, and what follows from them (which host sees which snapshot, host LUN
// ids, EXPOSEDTOINITIATOR) is worked out from those links on every call.
using Newtonsoft.Json.Linq;

namespace GalvorioArray;

public sealed class ArrayError : Exception
{
    public int Code { get; }

    public ArrayError(int code, string message) : base(message)
    {
        Code = code;
    }
}

public sealed class ArrayStore
{
    const int NotFound = 1077948996, Exists = 1077948997, InUse = 1077948998, BadRequest = 50331651;
    const int NoSession = -401, BadLogin = 1077987870, AuthClientExists = 1077939727;
    static readonly string[] Reserved = { "range", "filter", "sortby", "vstoreId", "ASSOCIATEOBJTYPE", "ASSOCIATEOBJID", "ASSOCIATEMETADATA", "ID" };

    readonly object _lock = new object();
    readonly Dictionary<string, (string Cookie, string User, string VstoreId)> _sessions = new();
    readonly string _seedPath;
    JObject _seed;
    Dictionary<string, List<JObject>> _objects;
    List<(string Hg, string Host)> _hostGroupHosts;
    List<(string Lg, string Type, string Id)> _lunGroupMembers;
    List<(string Mv, string Hg)> _viewHostGroups;
    List<(string Mv, string Lg)> _viewLunGroups;
    Dictionary<(string Mv, string Id), int> _hostLunIds;
    int _nextId;

    public ArrayStore(string seedPath)
    {
        _seedPath = seedPath;
        Load(seedPath);
    }

    void Load(string seedPath)
    {
        _seed = JObject.Parse(File.ReadAllText(seedPath));
        _objects = new Dictionary<string, List<JObject>>();
        foreach (var type in ((JObject)_seed["objects"]).Properties())
        {
            _objects[type.Name.ToLowerInvariant()] = type.Value.Select(o => (JObject)o).ToList();
        }
        var links = (JObject)_seed["links"] ?? new JObject();
        List<string[]> Pairs(string name) => (links[name] ?? new JArray()).Select(l => l.Select(s => (string)s).ToArray()).ToList();
        _hostGroupHosts = Pairs("hostgroup_host").Select(p => (p[0], p[1])).ToList();
        _lunGroupMembers = Pairs("lungroup_member").Select(p => (p[0], p[1], p[2])).ToList();
        _viewHostGroups = Pairs("mappingview_hostgroup").Select(p => (p[0], p[1])).ToList();
        _viewLunGroups = Pairs("mappingview_lungroup").Select(p => (p[0], p[1])).ToList();
        _hostLunIds = new Dictionary<(string, string), int>();
        _nextId = 1000;
        _sessions.Clear();
        Sync();
    }

    public (JObject Reply, string Cookie) Handle(string method, string path, string query, string body, string token, string cookie)
    {
        lock (_lock)
        {
            try
            {
                var q = Query(query);
                if (path.StartsWith("/stub/"))
                {
                    return (Reply(Stub(method, path, q), 0, "0"), null);
                }
                var segs = path.Trim('/').Split('/');
                if (segs.Length < 4 || segs[0] != "deviceManager" || segs[1] != "rest")
                {
                    throw new ArrayError(BadRequest, "Unknown path.");
                }
                string type = segs[3].ToLowerInvariant();
                string sub = segs.Length > 4 ? string.Join("/", segs.Skip(4)) : null;
                var b = body.Trim().Length > 0 ? JObject.Parse(body) : new JObject();
                if (type == "sessions" && method == "POST")
                {
                    return Login(b);
                }
                if (!_sessions.TryGetValue(token ?? "", out var session) || session.Cookie != cookie || segs[2] != (string)_seed["deviceId"])
                {
                    return (Reply(null, NoSession, "The session has expired. Log in again."), null);
                }
                if (type == "sessions" && method == "DELETE")
                {
                    _sessions.Remove(token);
                    return (Reply(null, 0, "0"), null);
                }
                var data = Dispatch(method, type, sub, q, b, session.User);
                if (method != "GET")
                {
                    Sync();
                }
                return (Reply(data, 0, "0"), null);
            }
            catch (ArrayError e)
            {
                return (Reply(null, e.Code, e.Message), null);
            }
        }
    }

    static JObject Reply(JToken data, int code, string description)
    {
        var reply = new JObject { ["error"] = new JObject { ["code"] = code, ["description"] = description } };
        if (data != null)
        {
            reply["data"] = data;
        }
        return reply;
    }

    static Dictionary<string, string> Query(string query)
    {
        var q = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        foreach (var part in (query ?? "").TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            int eq = part.IndexOf('=');
            q[Uri.UnescapeDataString(eq < 0 ? part : part.Substring(0, eq))] = eq < 0 ? "" : Uri.UnescapeDataString(part.Substring(eq + 1));
        }
        return q;
    }

    JToken Stub(string method, string path, Dictionary<string, string> q)
    {
        if (method == "POST" && path == "/stub/reset")
        {
            Load(q.TryGetValue("seed", out var seed) ? seed : _seedPath);
            return null;
        }
        var objects = new JObject();
        foreach (var type in _objects)
        {
            objects[type.Key] = new JArray(type.Value.Select(o => Decorate(type.Key, o)));
        }
        return new JObject
        {
            ["sessions"] = _sessions.Count,
            ["objects"] = objects,
            ["hostLunIds"] = new JArray(_hostLunIds.Select(h => new JArray(h.Key.Mv, h.Key.Id, h.Value)))
        };
    }

    (JObject, string) Login(JObject b)
    {
        var user = _seed["users"].FirstOrDefault(u => (string)u["name"] == (string)b["username"] && (string)u["password"] == (string)b["password"]);
        if (user == null)
        {
            return (Reply(null, BadLogin, "The user name or password is incorrect."), null);
        }
        string token = Guid.NewGuid().ToString("N"), cookie = Guid.NewGuid().ToString("N");
        _sessions[token] = (cookie, (string)user["name"], (string)user["vstoreId"]);
        var data = new JObject { ["deviceid"] = _seed["deviceId"], ["iBaseToken"] = token };
        if (user["vstoreId"] != null)
        {
            data["vstoreId"] = user["vstoreId"];
        }
        return (Reply(data, 0, "0"), cookie);
    }

    JToken Dispatch(string method, string type, string id, Dictionary<string, string> q, JObject b, string user)
    {
        switch (type)
        {
            case "server":
                return new JObject { ["username"] = user };
            case "system":
            case "nfsservice":
                return _seed[type];
            case "system_timezone":
                return new JArray(_seed[type]);
        }
        if (id == "associate")
        {
            return Associate(method, type, q, b);
        }
        if (id == "count")
        {
            return new JObject { ["COUNT"] = List(type, Objects(type), q).Count().ToString() };
        }
        switch (method + " " + type + (id == null ? "" : "/") + (id != null && !id.Any(char.IsDigit) ? id : ""))
        {
            case "POST snapshot":
                Find("lun", (string)b["PARENTID"]);
                return Add("snapshot", Unique("snapshot", b, null), q, "DESCRIPTION", "", "HEALTHSTATUS", "1", "RUNNINGSTATUS", "45");
            case "POST snapshot/activate":
                foreach (var snapshotId in b["SNAPSHOTLIST"])
                {
                    Find("snapshot", snapshotId.ToString())["RUNNINGSTATUS"] = "43";
                }
                return null;
            case "PUT snapshot/stop":
                Find("snapshot", (string)b["ID"])["RUNNINGSTATUS"] = "45";
                return null;
            case "POST snapshot/createcopy":
                var source = Find("snapshot", (string)b["ID"]);
                var copy = new JObject { ["NAME"] = b["NAME"], ["PARENTID"] = source["PARENTID"] };
                return Add("snapshot", Unique("snapshot", copy, null), q, "DESCRIPTION", "", "HEALTHSTATUS", "1", "RUNNINGSTATUS", "43");
            case "DELETE snapshot/":
                var snapshot = Find("snapshot", id);
                if ((string)snapshot["RUNNINGSTATUS"] == "43" || _lunGroupMembers.Any(m => m.Type == "27" && m.Id == id))
                {
                    throw new ArrayError(InUse, "The snapshot is activated or mapped.");
                }
                return Remove("snapshot", snapshot);
            case "POST iscsi_initiator":
                if (Objects(type).Any(o => (string)o["ID"] == (string)b["ID"]))
                {
                    throw new ArrayError(Exists, "The initiator already exists.");
                }
                Find("host", (string)b["PARENTID"]);
                return Add(type, new JObject { ["ID"] = b["ID"], ["PARENTID"] = b["PARENTID"] }, q, "HEALTHSTATUS", "1", "RUNNINGSTATUS", "27");
            case "PUT iscsi_initiator/remove_iscsi_from_host":
                Find(type, (string)b["ID"])["PARENTID"] = "";
                return null;
            case "PUT iscsi_initiator/":
                Find("host", (string)b["PARENTID"]);
                Find(type, id)["PARENTID"] = b["PARENTID"];
                return null;
            case "DELETE host/":
                var initiators = Objects("iscsi_initiator").Concat(Objects("fc_initiator"));
                return Remove(type, Unused(Find(type, id), _hostGroupHosts.Any(h => h.Host == id) || initiators.Any(i => (string)i["PARENTID"] == id)));
            case "DELETE hostgroup/":
                return Remove(type, Unused(Find(type, id), _hostGroupHosts.Any(h => h.Hg == id) || _viewHostGroups.Any(v => v.Hg == id)));
            case "DELETE lungroup/":
                return Remove(type, Unused(Find(type, id), _lunGroupMembers.Any(m => m.Lg == id) || _viewLunGroups.Any(v => v.Lg == id)));
            case "DELETE mappingview/":
                return Remove(type, Unused(Find(type, id), _viewHostGroups.Any(v => v.Mv == id) || _viewLunGroups.Any(v => v.Mv == id)));
            case "GET mappingview/":
                var view = (JObject)Find(type, id).DeepClone();
                view["AVAILABLEHOSTLUNIDLIST"] = "[" + string.Join(",", Enumerable.Range(1, 511).Where(n => !_hostLunIds.Any(h => h.Key.Mv == id && h.Value == n))) + "]";
                return view;
            case "PUT mappingview/":
                Find(type, id);
                var key = (id, (string)b["ASSOCIATEOBJID"]);
                int hostLunId = int.Parse((string)b["ASSOCIATEMETADATA"][0]["hostLUNId"]);
                if (!_hostLunIds.ContainsKey(key) || _hostLunIds.Any(h => h.Key.Mv == id && h.Value == hostLunId))
                {
                    throw new ArrayError(BadRequest, "The host LUN id cannot be changed.");
                }
                _hostLunIds[key] = hostLunId;
                return null;
            case "PUT mappingview/create_associate":
            case "PUT mappingview/remove_associate":
                Link(id == "create_associate", (string)b["ID"], b["ASSOCIATEOBJTYPE"].ToString(), (string)b["ASSOCIATEOBJID"]);
                return null;
            case "POST filesystem":
                return CloneFileSystem(b, q);
            case "DELETE filesystem/":
                bool hasShares = Objects("nfshare").Any(s => (string)s["FSID"] == id);
                return Remove(type, Unused(Find(type, id), hasShares || Objects("fssnapshot").Any(s => (string)s["PARENTID"] == id)));
            case "POST fssnapshot":
                var fs = Find("filesystem", (string)b["PARENTID"]);
                var fsSnapshot = new JObject { ["NAME"] = b["NAME"], ["PARENTID"] = b["PARENTID"], ["PARENTNAME"] = fs["NAME"] };
                return Add(type, Unique(type, fsSnapshot, "PARENTID"), q, "HEALTHSTATUS", "1");
            case "DELETE fssnapshot/":
                return Remove(type, Unused(Find(type, id), Objects("filesystem").Any(f => (string)f["PARENTSNAPSHOTID"] == id)));
            case "DELETE nfshare/":
                Objects("nfs_share_auth_client").RemoveAll(c => (string)c["PARENTID"] == id);
                return Remove(type, Find(type, id));
            case "POST nfs_share_auth_client":
                Find("nfshare", (string)b["PARENTID"]);
                if (Objects(type).Any(c => (string)c["PARENTID"] == (string)b["PARENTID"] && (string)c["NAME"] == (string)b["NAME"]))
                {
                    throw new ArrayError(AuthClientExists, "The client already exists.");
                }
                return Add(type, Strings(b), q);
            case "POST host":
            case "POST hostgroup":
            case "POST lungroup":
            case "POST mappingview":
                return Add(type, Unique(type, Strings(b), null), q);
            case "PUT filesystem/":
                var target = Find(type, id);
                target.Merge(Strings(b));
                return null;
        }
        if (method == "GET" && id != null)
        {
            return Decorate(type, Find(type, id));
        }
        if (method == "GET" && id == null)
        {
            return new JArray(List(type, Objects(type), q));
        }
        if (method == "DELETE" && id != null)
        {
            return Remove(type, Find(type, id));
        }
        throw new ArrayError(BadRequest, "Unsupported request " + method + " " + type + ".");
    }

    JToken Associate(string method, string type, Dictionary<string, string> q, JObject b)
    {
        if (method == "POST")
        {
            Link(true, (string)b["ID"], b["ASSOCIATEOBJTYPE"].ToString(), (string)b["ASSOCIATEOBJID"]);
            return null;
        }
        string t = q.GetValueOrDefault("ASSOCIATEOBJTYPE"), id = q.GetValueOrDefault("ASSOCIATEOBJID");
        if (method == "DELETE")
        {
            // The ID in the query is the group: a host group for host/associate, a LUN group for lungroup/associate.
            Link(false, q.GetValueOrDefault("ID"), t, id);
            return null;
        }
        IEnumerable<string> ids;
        switch (type + "?" + t)
        {
            case "lun?256":
            case "snapshot?256":
                ids = _lunGroupMembers.Where(m => m.Lg == id && m.Type == (type == "lun" ? "11" : "27")).Select(m => m.Id);
                break;
            case "lun?21":
            case "snapshot?21":
                ids = Visible(id).Where(v => v.Type == (type == "lun" ? "11" : "27")).Select(v => v.Id);
                break;
            case "host?14":
                ids = _hostGroupHosts.Where(h => h.Hg == id).Select(h => h.Host);
                break;
            case "host?27":
                ids = Objects("host").Select(h => (string)h["ID"]).Where(h => Visible(h).Any(v => v.Type == "27" && v.Id == id));
                break;
            case "hostgroup?21":
                ids = _hostGroupHosts.Where(h => h.Host == id).Select(h => h.Hg);
                break;
            case "hostgroup?245":
                ids = _viewHostGroups.Where(v => v.Mv == id).Select(v => v.Hg);
                break;
            case "lungroup?245":
                ids = _viewLunGroups.Where(v => v.Mv == id).Select(v => v.Lg);
                break;
            case "lungroup?11":
            case "lungroup?27":
                ids = _lunGroupMembers.Where(m => m.Type == t && m.Id == id).Select(m => m.Lg);
                break;
            case "mappingview?14":
                ids = _viewHostGroups.Where(v => v.Hg == id).Select(v => v.Mv);
                break;
            default:
                throw new ArrayError(BadRequest, "Unsupported association " + type + " " + t + ".");
        }
        var items = ids.Distinct().ToList().Select(i => Decorate(type, Find(type, i))).ToList();
        if (t == "21" && type == "snapshot")
        {
            foreach (var item in items)
            {
                string mv = Visible(id).First(v => v.Type == "27" && v.Id == (string)item["ID"]).Mv;
                item["ASSOCIATEMETADATA"] = "{\"HostLUNID\":" + _hostLunIds[(mv, (string)item["ID"])] + "}";
            }
        }
        return new JArray(List(type, items, q));
    }

    // Adds (or removes) a member to a group: a host to a host group (21), a LUN (11) or snapshot (27)
    // to a LUN group, a host group (14) or LUN group (256) to a mapping view.
    void Link(bool add, string group, string type, string member)
    {
        bool known;
        switch (type)
        {
            case "21":
                Find("hostgroup", group);
                Find("host", member);
                known = Change(add, _hostGroupHosts, (group, member));
                break;
            case "11":
            case "27":
                Find("lungroup", group);
                Find(type == "11" ? "lun" : "snapshot", member);
                known = Change(add, _lunGroupMembers, (group, type, member));
                break;
            case "14":
                Find("mappingview", group);
                Find("hostgroup", member);
                known = Change(add, _viewHostGroups, (group, member));
                break;
            case "256":
                Find("mappingview", group);
                Find("lungroup", member);
                known = Change(add, _viewLunGroups, (group, member));
                break;
            default:
                throw new ArrayError(BadRequest, "Unsupported association type " + type + ".");
        }
        if (add == known)
        {
            throw new ArrayError(add ? Exists : NotFound, add ? "The association already exists." : "The association does not exist.");
        }
    }

    static bool Change<T>(bool add, List<T> links, T link)
    {
        bool known = links.Contains(link);
        if (add && !known)
        {
            links.Add(link);
        }
        if (!add)
        {
            links.Remove(link);
        }
        return known;
    }

    // What a host sees: host group -> mapping view -> LUN group -> LUN or snapshot.
    IEnumerable<(string Mv, string Type, string Id)> Visible(string host) =>
        from h in _hostGroupHosts where h.Host == host
        from v in _viewHostGroups where v.Hg == h.Hg
        from l in _viewLunGroups where l.Mv == v.Mv
        from m in _lunGroupMembers where m.Lg == l.Lg
        select (v.Mv, m.Type, m.Id);

    // Every member of a LUN group in a mapping view has one host LUN id in that view; ids are freed
    // when the member leaves.
    void Sync()
    {
        var wanted = (from l in _viewLunGroups from m in _lunGroupMembers where m.Lg == l.Lg select (l.Mv, m.Id)).Distinct().ToList();
        foreach (var key in _hostLunIds.Keys.Where(k => !wanted.Contains(k)).ToList())
        {
            _hostLunIds.Remove(key);
        }
        foreach (var key in wanted.Where(k => !_hostLunIds.ContainsKey(k)))
        {
            _hostLunIds[key] = Enumerable.Range(1, 511).First(n => !_hostLunIds.Any(h => h.Key.Mv == key.Mv && h.Value == n));
        }
    }

    JObject CloneFileSystem(JObject b, Dictionary<string, string> q)
    {
        var parent = Find("filesystem", (string)b["PARENTFILESYSTEMID"]);
        var snapshot = Find("fssnapshot", (string)b["PARENTSNAPSHOTID"]);
        if ((string)snapshot["PARENTID"] != (string)parent["ID"])
        {
            throw new ArrayError(BadRequest, "The snapshot does not belong to the parent file system.");
        }
        var clone = Add("filesystem", Unique("filesystem", Strings(b), null), q, "ROOT", "/", "CAPACITY", (string)parent["CAPACITY"],
            "HEALTHSTATUS", "1", "RUNNINGSTATUS", "27", "PARENTID", (string)parent["PARENTID"], "ISCLONEFS", "true", "SPLITPROGRESS", "", "ISSHOWSNAPDIR", "false");
        string path = "/" + clone["NAME"] + "/";
        var share = Add("nfshare", new JObject { ["NAME"] = path, ["SHAREPATH"] = path, ["FSID"] = clone["ID"] }, q);
        var parentShares = Objects("nfshare").Where(s => (string)s["FSID"] == (string)parent["ID"]).Select(s => (string)s["ID"]).ToList();
        foreach (var client in Objects("nfs_share_auth_client").Where(c => parentShares.Contains((string)c["PARENTID"])).ToList())
        {
            var copy = (JObject)client.DeepClone();
            copy.Remove("ID");
            copy["PARENTID"] = share["ID"];
            Add("nfs_share_auth_client", copy, q);
        }
        return clone;
    }

    List<JObject> Objects(string type)
    {
        if (!_objects.TryGetValue(type, out var list))
        {
            _objects[type] = list = new List<JObject>();
        }
        return list;
    }

    JObject Find(string type, string id)
    {
        return Objects(type).FirstOrDefault(o => (string)o["ID"] == id)
            ?? throw new ArrayError(NotFound, "The object " + type + " " + id + " does not exist.");
    }

    // Filters (exact FIELD::value, plain FIELD=value, vstoreId), sorting and range=[a-b] paging.
    IEnumerable<JObject> List(string type, IEnumerable<JObject> items, Dictionary<string, string> q)
    {
        items = items.Select(o => Decorate(type, o));
        foreach (var p in q)
        {
            if (p.Key == "filter")
            {
                int sep = p.Value.IndexOf("::");
                string field = p.Value.Substring(0, sep), value = p.Value.Substring(sep + 2);
                items = items.Where(o => (string)o[field] == value || (field == "SHAREPATH" && ((string)o[field])?.TrimEnd('/') == value.TrimEnd('/')));
            }
            else if (p.Key == "vstoreId")
            {
                items = items.Where(o => Vstore((string)o["vstoreId"]) == Vstore(p.Value));
            }
            else if (!Reserved.Contains(p.Key, StringComparer.OrdinalIgnoreCase))
            {
                items = items.Where(o => (string)o[p.Key] == p.Value);
            }
        }
        if (q.TryGetValue("sortby", out var sort))
        {
            string field = sort.Split(',')[0];
            items = sort.EndsWith(",d") ? items.OrderByDescending(o => long.Parse((string)o[field])) : items.OrderBy(o => long.Parse((string)o[field]));
        }
        if (q.TryGetValue("range", out var range))
        {
            var bounds = range.Trim('[', ']').Split('-').Select(int.Parse).ToArray();
            items = items.Skip(bounds[0]).Take(bounds[1] - bounds[0]);
        }
        return items.ToList();
    }

    static string Vstore(string id) => string.IsNullOrEmpty(id) ? "0" : id;

    JObject Decorate(string type, JObject o)
    {
        var copy = (JObject)o.DeepClone();
        if (type == "snapshot")
        {
            copy["EXPOSEDTOINITIATOR"] = _lunGroupMembers.Any(m => m.Type == "27" && m.Id == (string)o["ID"]) ? "true" : "false";
        }
        return copy;
    }

    JObject Unique(string type, JObject o, string scope)
    {
        if (Objects(type).Any(e => (string)e["NAME"] == (string)o["NAME"] && (scope == null || (string)e[scope] == (string)o[scope])))
        {
            throw new ArrayError(Exists, "The name " + o["NAME"] + " is already used.");
        }
        return o;
    }

    static JObject Unused(JObject o, bool used)
    {
        if (used)
        {
            throw new ArrayError(InUse, "The object " + o["ID"] + " is still in use.");
        }
        return o;
    }

    static JObject Strings(JObject b)
    {
        var o = new JObject();
        foreach (var p in b.Properties())
        {
            o[p.Name] = p.Value.Type == JTokenType.String ? p.Value : p.Value.ToString();
        }
        return o;
    }

    // New objects get a numeric id unless they bring their own (an initiator's is its IQN), the
    // session's vStore and the defaults given in pairs; snapshots also get a WWN and a time stamp
    // in the array's local time.
    JObject Add(string type, JObject o, Dictionary<string, string> q, params string[] defaults)
    {
        o["ID"] ??= (_nextId++).ToString();
        for (int i = 0; i < defaults.Length; i += 2)
        {
            o[defaults[i]] ??= defaults[i + 1];
        }
        if (q.TryGetValue("vstoreId", out var vstoreId))
        {
            o["vstoreId"] = vstoreId;
        }
        if (type == "snapshot" || type == "fssnapshot")
        {
            string zone = (string)_seed["system_timezone"]["CMO_SYS_TIME_ZONE"];
            var offset = zone.Length > 1 && (zone[0] == '+' || zone[0] == '-') ? TimeSpan.Parse(zone.TrimStart('+')) : TimeSpan.Zero;
            o["TIMESTAMP"] = (DateTimeOffset.UtcNow.ToUnixTimeSeconds() + (long)offset.TotalSeconds).ToString();
            o["WWN"] = "6a0b1c2d3e4f5061" + ((string)o["ID"]).PadLeft(16, '0');
        }
        Objects(type).Add(o);
        return o;
    }

    JToken Remove(string type, JObject o)
    {
        Objects(type).Remove(o);
        return null;
    }
}
