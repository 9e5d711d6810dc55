/*
 * Caches the providers from MedicaidProvider.All, keyed by DBId, and answers per-program lookups
 * against that cache: the provider itself, its type, alias, display titles and full name. Each
 * lookup returns a fallback (null, UNKNOWN, "??" or an empty string) when the program id is not
 * cached. A second lazily built map assigns a provider id field name only to PCS_MMIS and PCS_FFS
 * programs. Both caches are filled on first use and never refreshed, so providers added later are
 * not seen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Billing;
using TELBELIA.Persistence;
using TELBELIA.Persistence.Facade.Cloud.Common;
using TELBELIA.Persistence.RemoteDb;
using TELBELIA.DomainModel.Billing;
using SELRABEX.Cloud;
using SELRABEX.Common;

using TELBELIA.Report.Source;
using UTILS;

public static class ProgramManager
{
    private static Dictionary<uint, MedicaidProvider> all_;
    private static Dictionary<uint, string> providers_;

    public static List<MedicaidProvider> All
    {
        get 
        {
            init();
            return all_.Values.ToList();
        }
    }
    
    /// <summary>
    /// Builds the cache only on the first call. Assigning through the indexer means a repeated DBId
    /// keeps the last provider seen.
    /// </summary>
    private static void init()
    {
        if (all_ == null)
        {
            all_ = new Dictionary<uint, MedicaidProvider>();
            foreach (var p in MedicaidProvider.All)
            {
                all_[p.DBId] = p;
            }
        }
    }

    public static MedicaidProvider GetMedicalProvider(uint program)
    {
        init();
        if (!all_.ContainsKey(program))
            return null;
        return all_[program];
    }

    public static MedicaidProviderType ProviderType(uint program)
    {
        var p = GetMedicalProvider(program);
        if (p == null)
            return MedicaidProviderType.UNKNOWN;
        return p.ProviderType;
    }

    /// <summary>
    /// Skips hidden providers. Keys cannot repeat here, because All comes from the DBId-keyed
    /// cache.
    /// </summary>
    public static Dictionary<uint, string> GetTitles
    {
        get
        {
            Dictionary<uint, string> titles = new Dictionary<uint, string>();
            foreach (var p in All)
                if (!p.ProviderIsHidden)
                {
                    titles.Add(p.DBId, string.Format("{0} - {1},   [{2} {3}]", p.Alias, p.ProviderId, p.Name, p.City));
                }
            return titles;
        }

    }


    /// <summary>
    /// True only for one of the field name strings stored in providers ("MMIS_PROVIDER_ID" or
    /// "FFS_PROVIDER_ID"), not for an actual provider id value.
    /// </summary>
    public static bool IsAcceptedProvider(string provider)
    {
        return new List<string>(providers.Values).Contains(provider);
    }

    public static string ProgramFullName(uint program)
    {
        var info = GetMedicalProvider(program);
        if (info == null)
            return "";
        return info.TypeName + " " + info.Name;

    }

    private static Dictionary<uint, string> providers
    {
        get
        {
            // Unlike init, this map is filled with Add, so a repeated DBId among MMIS or FFS
            // providers throws ArgumentException. Programs of any other type get no entry, and
            // ServiceProviderId returns "" for them.
            if (providers_ == null)
            {
                // set default value
                providers_ = new Dictionary<uint, string>();
                foreach (var p in MedicaidProvider.All)
                {
                    if (p.ProviderType == MedicaidProviderType.PCS_MMIS)
                        providers_.Add(p.DBId, "MMIS_PROVIDER_ID");
                    else if (p.ProviderType == MedicaidProviderType.PCS_FFS)
                        providers_.Add(p.DBId, "FFS_PROVIDER_ID");
                }
            }
            return providers_;
        }
    }

    public static string ServiceProviderId(uint program)
    {
        if (!providers.ContainsKey(program))
            return "";
        return providers[program];
    }
    
    /// <summary>
    /// A client program of 0 on that date yields an empty string without any lookup.
    /// </summary>
    public static string ServideProviderId(DateTime date, Client client)
    {
        string id = "";
        uint p = client.Program(date);
        if (p > 0)
            id = ServiceProviderId(p);
        return id;
    }

    public static string GetAlias(uint program)
    {
        var info = GetMedicalProvider(program);
        if (info == null)
            return "??";
        return info.Alias;
    }
}
