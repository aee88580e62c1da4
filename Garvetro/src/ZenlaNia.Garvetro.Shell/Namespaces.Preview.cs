// Namespaces that the bookstore favourites dialog names in its usings but whose types are in no part of the tree
// (the Shell's comparers, providers and value input controls); declared so that those usings resolve.
namespace ZenlaNia.Garvetro.Controls { }
namespace ZenlaNia.Garvetro.Shell.Comparers { }
namespace ZenlaNia.Garvetro.Shell.Providers { }
namespace ZenlaNia.Garvetro.Shell.ValueInputControls { }
