using System;
using System.Globalization;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using SkiaSharp;

namespace Draderex
{
    /// <summary>
    /// Local store of the heat map: the map picture of a network and the lamps' positions on it.
    /// A local position record is "IdLamp;X;Y;date", records separated by '|'.
    /// </summary>
    public partial class GlobalSettings
    {
        static string LampsPositionsFileName(string idNetwork)
        {
            return "lamppos_" + FileKey(idNetwork) + ".txt";
        }

        static string AttachmentFileName(string idNetwork)
        {
            return "attachment_" + FileKey(idNetwork) + ".json";
        }

        static string ImageFileName(string idAttachment)
        {
            return "image_" + FileKey(idAttachment) + ".png";
        }

        /// <summary>
        /// Stores the bytes of a picture under its attachment id.
        /// </summary>
        public void SaveImage(string IDAttachment, byte[] image)
        {
            try
            {
                fManager.SaveImage(image, ImageFileName(IDAttachment), FolderType.ApplicationData);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Stores which attachment is the map picture of its network (IDRelatedTo).
        /// </summary>
        public async Task SaveNetworkAttachment(Attachment attachment)
        {
            try
            {
                JObject stored = new JObject
                {
                    ["IDAttachment"] = attachment.IDAttachment,
                    ["IDRelatedTo"] = attachment.IDRelatedTo,
                    ["FileType"] = attachment.FileType,
                    ["FileName"] = attachment.FileName
                };
                await fManager.SaveTextAsync(stored.ToString(), FolderType.ApplicationData, AttachmentFileName(attachment.IDRelatedTo), false);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Loads the stored map picture of a network into network.ImageAttachment (the bytes in
        /// Attachemnt). False when the network has none.
        /// </summary>
        public async Task<bool> LoadNetworkAttachment(NetworkInfo network)
        {
            try
            {
                string text = await fManager.LoadTextAsync(AttachmentFileName(network.IDNetwork), FolderType.ApplicationData);
                if (text == null || text == "")
                    return false;
                JObject stored = JObject.Parse(text);
                Attachment attachment = new Attachment();
                attachment.IDAttachment = (string)stored["IDAttachment"];
                attachment.IDRelatedTo = (string)stored["IDRelatedTo"];
                attachment.FileType = (string)stored["FileType"];
                attachment.FileName = (string)stored["FileName"];
                byte[] image = fManager.LoadImage(ImageFileName(attachment.IDAttachment), FolderType.ApplicationData);
                if (image == null)
                    return false;
                attachment.Attachemnt = image;
                network.ImageAttachment = attachment;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Stores the positions of the placed lamps of the network, stamped with the given date.
        /// </summary>
        public async Task SaveLampsPositionsOnLocal(string IDNetwork, DateTime dateLastModify)
        {
            try
            {
                NetworkInfo network = GetNetworkForMap(IDNetwork);
                string records = "";
                foreach (LampDetails lamp in network.AppBllNetworkDetails.ListNwkLamps)
                {
                    if (lamp.IdLamp != null && lamp.IsPlaced)
                    {
                        records += lamp.IdLamp + ";" + lamp.Position.X.ToString(CultureInfo.InvariantCulture) + ";" +
                            lamp.Position.Y.ToString(CultureInfo.InvariantCulture) + ";" + dateLastModify.ToString("o") + "|";
                    }
                }
                await fManager.SaveTextAsync(records, FolderType.ApplicationData, LampsPositionsFileName(IDNetwork), false);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The stored position records of a network ("" if none).
        /// </summary>
        public async Task<string> GetLocalLampsConfiguration(string IDNetwork)
        {
            try
            {
                string text = await fManager.LoadTextAsync(LampsPositionsFileName(IDNetwork), FolderType.ApplicationData);
                return text ?? "";
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Places the network's lamps at their stored positions. False when nothing is stored.
        /// </summary>
        public async Task<bool> LoadLampsPositionsFromLocal(string IDNetwork)
        {
            try
            {
                string records = await GetLocalLampsConfiguration(IDNetwork);
                if (records == "")
                    return false;
                NetworkInfo network = GetNetworkForMap(IDNetwork);
                foreach (string record in records.Split('|'))
                {
                    if (record == "")
                        continue;
                    string[] fields = record.Split(';');
                    PlaceLamp(network, fields[0], fields[1], fields[2]);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The point halfway between two points ({x, y}), the control point of the curve joining
        /// them.
        /// </summary>
        public double[] CenterPoint(double[] p1, double[] p2)
        {
            return new double[] { (p1[0] + p2[0]) / 2, (p1[1] + p2[1]) / 2 };
        }

        NetworkInfo GetNetworkForMap(string IDNetwork)
        {
            if (App.CurrentConfiguration != null && App.CurrentConfiguration.IDNetwork == IDNetwork)
                return App.CurrentConfiguration;
            NetworkInfo network = App.Networks.GetNetworkInfo(IDNetwork);
            return network ?? App.CurrentConfiguration;
        }

        static void PlaceLamp(NetworkInfo network, string IdLamp, string x, string y)
        {
            foreach (LampDetails lamp in network.AppBllNetworkDetails.ListNwkLamps)
            {
                if (lamp.IdLamp == IdLamp)
                {
                    lamp.Position = new SKPoint(float.Parse(x, CultureInfo.InvariantCulture), float.Parse(y, CultureInfo.InvariantCulture));
                    lamp.IsPlaced = true;
                }
            }
        }
    }
}
