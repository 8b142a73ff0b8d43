/*
 * Defines user, cached-credential and project records. UserCache keeps its password encrypted:
 * heslo2 encrypts through Sifrovanie.ZasifrujAES into the byte arrays heslos and heslov and
 * decrypts them back on read. Project and Project3 are built from a ProjectCloud by copying its
 * fields, and each starts an empty route list, of TrasaLocal2 or TrasaCloud2 items respectively.
 */
using System;
using System.Collections.ObjectModel;


namespace MarkerDatabase.Models
{
    public class Uzivatel
    {
        public int UserId { get; set; }
        public string username { get; set; }
        public string email { get; set; }
        public string FullName { get; set; }
        public string RoleName { get; set; }
        /// <summary>
        /// The disabled and approved flags are held as strings, not booleans.
        /// </summary>
        public string isDisabled { get; set; }
        public string isApproved { get; set; }
        public Uzivatel() { }
    }

    public class UserCache
    {
        public int UserId { get; set; }
        public string username { get; set; }
        public string email { get; set; }
        public string heslo { get; set; }
        public byte[] heslos { get; set; }
        public byte[] heslov { get; set; }
        /// <summary>
        /// heslos and heslov form one pair from a single encryption and must be replaced together,
        /// since decryption needs both. When heslos is null the getter returns an empty string
        /// without decrypting.
        /// </summary>
        public string heslo2
        {
            get {
                if (heslos == null) return "" ;
                else
                {
                    return Sifrovanie.OdsifrujAES(new ZasifrovanyText { sifra = heslos, vektor = heslov});
                }
            }
            set
            {
                ZasifrovanyText zhesla = Sifrovanie.ZasifrujAES(value);
                heslos = zhesla.sifra;
                heslov = zhesla.vektor;
            }
        }
        public UserCache() { }
    }
    public class Project : ProjectCloud
    {
        public long localid { get; set; }
        public ObservableCollection<TrasaLocal2> trasy { get; set; }
        public Project() { }
        /// <summary>
        /// localid is not copied and keeps its default; the parameterless constructor leaves trasy
        /// null.
        /// </summary>
        public Project(Models.ProjectCloud pc)
        {
            id = pc.id;
            puid = pc.puid;
            name = pc.name;
            desc = pc.desc;
            admin = pc.admin;
            papuid = pc.papuid;
            lastmodify = pc.lastmodify;
            trasy = new ObservableCollection<TrasaLocal2>();
        }
    }
    public class Project3 : ProjectCloud
    {
        public Project3(Models.ProjectCloud pc)
        {
            id = pc.id;
            puid = pc.puid;
            name = pc.name;
            desc = pc.desc;
            admin = pc.admin;
            papuid = pc.papuid;
            lastmodify = pc.lastmodify;
            trasy = new ObservableCollection<TrasaCloud2>();
        }
        public ObservableCollection<TrasaCloud2> trasy { get; set; }
    }
    public class ProjectCloud : Models.TreeViewItemBase
    {
        public int id { get; set; }
        public Guid puid { get; set; }
        public string name { get; set; }
        public string desc { get; set; }
        public string admin { get; set; }
        public Guid? papuid { get; set; }
        public DateTime? lastmodify { get; set; }
        public ProjectCloud() { }
    }
}
