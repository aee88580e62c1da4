// Namespaces that the search form names in its usings but whose types are in no part of the tree (the search's and the
// Shell's event arguments, the Shell's menus); declared so that those usings resolve.
namespace ZenlaNia.Garvetro.Search.Events { }
namespace ZenlaNia.Garvetro.Shell.Events { }
namespace ZenlaNia.Garvetro.Shell.Controls.Menus { }
