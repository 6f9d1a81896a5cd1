/*
 * Defines the two places a database can live: local or network.
 */
namespace ValreRix.Configurator
{
    public enum DbTypes
    {
        Local, Network
    }
}
