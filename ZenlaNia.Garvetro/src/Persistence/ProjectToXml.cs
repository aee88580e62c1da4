namespace ZenlaNia.Garvetro.Persistence
{
  public partial class ProjectToXml
  {
  }
}
