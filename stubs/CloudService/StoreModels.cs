// Stands in for the cloud web service: the records of its JSON store (cloud.json in the data folder).
using System;
using System.Collections.Generic;

namespace CloudService
{
    public class CloudData
    {
        public List<Account> Accounts { get; set; } = new List<Account>();
        public List<Network> Networks { get; set; } = new List<Network>();
        public List<Channel> Channels { get; set; } = new List<Channel>();
        public List<NewsItem> News { get; set; } = new List<NewsItem>();
        public List<AlexaConfiguration> AlexaConfigurations { get; set; } = new List<AlexaConfiguration>();
        public List<AlexaRelation> AlexaRelations { get; set; } = new List<AlexaRelation>();
        public List<LampPositions> LampPositions { get; set; } = new List<LampPositions>();
        public List<Ticket> Tickets { get; set; } = new List<Ticket>();
    }

    public class Account
    {
        public string IDAccount { get; set; } = "";
        /// <summary>Login name (the app sends the lower-case e-mail); compared case-insensitively</summary>
        public string UserName { get; set; } = "";
        public string Email { get; set; } = "";
        public string Password { get; set; } = "";
        /// <summary>abilitato: the account may be used (once validated)</summary>
        public bool Enabled { get; set; } = true;
        /// <summary>The address was confirmed through the validation mail's link</summary>
        public bool Validated { get; set; }
        public string ValidationCode { get; set; } = "";
        /// <summary>The app's AppUser.Typeusr name given after login (GetAccountInfo)</summary>
        public string UserType { get; set; } = "Administrator";
        public string Language { get; set; } = "";
        public string AppCode { get; set; } = "";
        public DateTime Created { get; set; }
        public DateTime? StartValidation { get; set; }
        public DateTime? EndValidation { get; set; }
        public string IDParent { get; set; } = "";
        public string IDGroup { get; set; } = "";
        public bool AlexaEnabled { get; set; }
        /// <summary>Ids of the channels the account subscribed to (default channels always count)</summary>
        public List<string> Channels { get; set; } = new List<string>();
    }

    public class Network
    {
        public string IDNetwork { get; set; } = "";
        public string NetworkName { get; set; } = "";
        /// <summary>IDAccount of the owner (the account that first uploaded it)</summary>
        public string OwnerAccount { get; set; } = "";
        public string IDParent { get; set; } = "";
        public DateTime? StartValidation { get; set; }
        public DateTime? EndValidation { get; set; }
        public int? PermissionType { get; set; }
        public DateTime Created { get; set; }
        /// <summary>When the configuration was last stored; its XML is networks/IDNetwork.xml</summary>
        public DateTime LastServerDate { get; set; }
        public List<NetworkShare> Users { get; set; } = new List<NetworkShare>();
    }

    public class NetworkShare
    {
        public string IDAccount { get; set; } = "";
        /// <summary>Administrator, Standard or Limited</summary>
        public string Permission { get; set; } = "Limited";
        public DateTime Since { get; set; }
    }

    public class Channel
    {
        public string IDChannel { get; set; } = "";
        public string Name { get; set; } = "";
        public string Icon { get; set; } = "";
        /// <summary>Every account receives it; it cannot be unsubscribed</summary>
        public bool IsDefault { get; set; }
    }

    public class NewsItem
    {
        public string IDNews { get; set; } = "";
        public string IDChannel { get; set; } = "";
        public string Title { get; set; } = "";
        public string Preview { get; set; } = "";
        public DateTime Published { get; set; }
        public DateTime Updated { get; set; }
        /// <summary>File name in images/ served by GetImage ("" = none)</summary>
        public string Image { get; set; } = "";
        /// <summary>HTML fragment served by GetNewsDetail</summary>
        public string Body { get; set; } = "";
    }

    public class AlexaConfiguration
    {
        public string IDNetwork { get; set; } = "";
        public string IDAccount { get; set; } = "";
        public string Configuration { get; set; } = "";
        public DateTime Updated { get; set; }
    }

    public class AlexaRelation
    {
        public string IDRelation { get; set; } = "";
        public string IDNetwork { get; set; } = "";
        public string IDAccount { get; set; } = "";
        public string IDSkill { get; set; } = "";
        public string GatewayIpAddress { get; set; } = "";
        public DateTime Updated { get; set; }
    }

    public class LampPositions
    {
        public string IDNetwork { get; set; } = "";
        public string IDAccount { get; set; } = "";
        /// <summary>The app's records, "IdLamp;X;Y;SName;date;address"</summary>
        public List<string> Positions { get; set; } = new List<string>();
        public DateTime LastModify { get; set; }
    }

    public class Ticket
    {
        public int Number { get; set; }
        public string IDAccount { get; set; } = "";
        public string UserName { get; set; } = "";
        public string PhoneNumber { get; set; } = "";
        public string Title { get; set; } = "";
        public string Description { get; set; } = "";
        public string AssistanceLine { get; set; } = "";
        public string LampName { get; set; } = "";
        public string LampCode { get; set; } = "";
        public DateTime PurchaseDate { get; set; }
        public DateTime Created { get; set; }
    }
}
