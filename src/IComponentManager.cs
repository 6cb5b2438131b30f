/*
 * Contract that ComponentManager fulfils for configuring, launching, querying and shutting down
 * components.
 */
using System;
namespace Lornevia.ApplicationManagement.LorneviaApplication {
  public interface IComponentManager  {
    object GetComponent(string componentName, Guid guid);
    void Launch();
    void SetGlobalConfig(ApplicationArguments sosArguments);
    void Shutdown();
  }
}
