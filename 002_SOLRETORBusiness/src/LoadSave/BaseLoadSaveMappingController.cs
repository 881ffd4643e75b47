/*
 * Abstract contract for persisting a mapping: LoadMapping and SaveMapping work on streams,
 * LoadEnvironment and SaveEnvironment take a project file name, and each one receives the
 * controller state it acts on.
 */
using SOLRETOR.Business.StateLayers;
using System.IO;
using System.Xml.Serialization;

namespace SOLRETOR.Business.LoadSave
{
	public abstract class BaseLoadSaveMappingController
    {
        public abstract void LoadMapping(Stream inputStream, RSTranslatorControllerState controllerState);

        public abstract void LoadEnvironment(string projectFileName, RSTranslatorControllerState controllerState);

        public abstract void SaveMapping(Stream outputStream, RSTranslatorControllerState controllerState);

        public abstract void SaveEnvironment(string projectFileName, RSTranslatorControllerState controllerState);
    }
}
