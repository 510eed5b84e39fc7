// Stand-in for the till's licence server: it grants no module, ever.
namespace Resto.Front.Licensing
{
    public static class LicenseServer
    {
        public static bool Grants(int moduleId) => false;
    }
}
