/*
 * Declares writing and reading of PDO settings, each acting on a given PdoMappingModuleEntry.
 */
using TelleVel.ViewModels.ProjectComponents;

namespace TelleVel.Data;

public interface IPdoMappingService {
    void WritePdoSettings(PdoMappingModuleEntry pdoMappingModuleEntry);

    void ReadPdoSettings(PdoMappingModuleEntry moduleEntry);
}
