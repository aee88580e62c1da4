// Namespaces that the publication forms and the export wizard name in their usings but whose types are in no part of
// the tree (the Shell's dialogs, UI sections and presenters); declared so that those usings resolve.
namespace ZenlaNia.Garvetro.Shell.Dialogs { }
namespace ZenlaNia.Garvetro.Shell.Controls.UISections { }
namespace ZenlaNia.Garvetro.Shell.Presenters { }
