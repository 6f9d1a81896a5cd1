/*
 * Holds editable settings for reaching a database server: host, port, alias and database
 * credentials.
 */
namespace RenriNex.Entities
{
    public interface INetworkConfig
    {
        string Server { get; set; }
        int Port { get; set; }
        string Alias { get; set; }
        string DbUser { get; set; }
        string DbPassword { get; set; }
    }
}
