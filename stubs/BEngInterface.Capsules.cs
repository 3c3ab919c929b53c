// Engine stand-in, Capsules family: the in-memory engine answering src/'s capsules calls.
using System;
using System.Collections.Generic;
using BoardCommunicationLayer;
using BoardSharedStructures;
using BoardUtilities;

namespace BoardCommunicationLayer
{
    public partial class BEngInterface
    {
        public void CPS_CheckScreenHasNewVersion(ClientRequest request, string capsulePath, Guid screenGuid, DateTime clientOpenedTime)
        {
            throw new NotSupportedException("CPS_CheckScreenHasNewVersion: not written yet");
        }

        public void CPS_CopyCapsuleFile(ClientRequest request, string sourcePath, string destinationPath)
        {
            throw new NotSupportedException("CPS_CopyCapsuleFile: not written yet");
        }

        public void CPS_DbRename(ClientRequest request, string capsulePath, List<RenameDatabaseName> renameDbList)
        {
            throw new NotSupportedException("CPS_DbRename: not written yet");
        }

        public CapsuleTreeRenderingInfo CPS_DeleteCapsule(ClientRequest request, string path)
        {
            throw new NotSupportedException("CPS_DeleteCapsule: not written yet");
        }

        public CapsuleTreeRenderingInfo CPS_DeleteDirectory(ClientRequest request, string path)
        {
            throw new NotSupportedException("CPS_DeleteDirectory: not written yet");
        }

        public void CPS_DeleteMedia(ClientRequest request, string capsulePath, Guid guid)
        {
            throw new NotSupportedException("CPS_DeleteMedia: not written yet");
        }

        public void CPS_DeleteScreen(ClientRequest request, string cpsPath, Guid screenGuid)
        {
            throw new NotSupportedException("CPS_DeleteScreen: not written yet");
        }

        public CapsuleTileProperties CPS_GetCapsuleTileProperties(ClientRequest request, string path)
        {
            throw new NotSupportedException("CPS_GetCapsuleTileProperties: not written yet");
        }

        public CapsuleTreeRenderingInfo CPS_GetCapsulesTree(ClientRequest request, bool ignorePreferences)
        {
            throw new NotSupportedException("CPS_GetCapsulesTree: not written yet");
        }

        public CapsuleTreeRenderingInfo CPS_GetFullCapsulesTree(ClientRequest request, bool arg2)
        {
            throw new NotSupportedException("CPS_GetFullCapsulesTree: not written yet");
        }

        public string CPS_GetScreenModifiedDate(ClientRequest request, string capsulePath, Guid screenGuid)
        {
            throw new NotSupportedException("CPS_GetScreenModifiedDate: not written yet");
        }

        public int CPS_LockCapsule(ClientRequest request, string capsulePath)
        {
            throw new NotSupportedException("CPS_LockCapsule: not written yet");
        }

        public void CPS_LockProcedure(ClientRequest request, string capsulePath, string coreProcedureName, string coreProcedureDescription, DateTime deserializerdDateTime)
        {
            throw new NotSupportedException("CPS_LockProcedure: not written yet");
        }

        public void CPS_LockScreen(ClientRequest request, string capsulePath, Guid screenGuid, DateTime deserializerdDateTime)
        {
            throw new NotSupportedException("CPS_LockScreen: not written yet");
        }

        public CapsuleTreeRenderingInfo CPS_MakeDirectory(ClientRequest request, string path)
        {
            throw new NotSupportedException("CPS_MakeDirectory: not written yet");
        }

        public void CPS_RenameCapsule(ClientRequest request, string oldPath, string newPath)
        {
            throw new NotSupportedException("CPS_RenameCapsule: not written yet");
        }

        public CapsuleTreeRenderingInfo CPS_RenameDirectory(ClientRequest request, string oldPath, string newPath)
        {
            throw new NotSupportedException("CPS_RenameDirectory: not written yet");
        }

        public void CPS_SaveCapsuleTileProperties(ClientRequest request, string path, CapsuleTileProperties properties)
        {
            throw new NotSupportedException("CPS_SaveCapsuleTileProperties: not written yet");
        }

        public void CPS_UnlockCapsule(ClientRequest request, string capsulePath)
        {
            throw new NotSupportedException("CPS_UnlockCapsule: not written yet");
        }

        public void CPS_UnlockProcedure(ClientRequest request, string capsulePath, string coreProcedureName, string coreProcedureDescription)
        {
            throw new NotSupportedException("CPS_UnlockProcedure: not written yet");
        }

        public void CPS_UnlockScreen(ClientRequest request, string capsulePath, Guid screenGuid)
        {
            throw new NotSupportedException("CPS_UnlockScreen: not written yet");
        }

        public bool NET_Ping()
        {
            throw new NotSupportedException("NET_Ping: not written yet");
        }

        public string NET_SpeedTest(ClientRequest request)
        {
            throw new NotSupportedException("NET_SpeedTest: not written yet");
        }

        public string TRP_DbImageSetGetResult(ClientRequest request)
        {
            throw new NotSupportedException("TRP_DbImageSetGetResult: not written yet");
        }

        public GenericSerializableHashtable<string, TypedPair<int, DateTime>> TRP_GetDbListOfFiles(ClientRequest request)
        {
            throw new NotSupportedException("TRP_GetDbListOfFiles: not written yet");
        }
    }

    public partial class BEngStreamInterface
    {
        public void CPS_NetworkBenchmark(DummyStreamInfo info)
        {
            throw new NotSupportedException("CPS_NetworkBenchmark: not written yet");
        }

        public CapsuleFileInfo CPS_GetCapsule(CapsuleFileRequest request)
        {
            throw new NotSupportedException("CPS_GetCapsule: not written yet");
        }

        public ScreenFileInfo CPS_GetScreen(ScreenFileRequest request)
        {
            throw new NotSupportedException("CPS_GetScreen: not written yet");
        }

        public MediaFileInfo CPS_GetMedia(MediaFileRequest request)
        {
            throw new NotSupportedException("CPS_GetMedia: not written yet");
        }

        public void CPS_AddMedia(MediaFileInfo info)
        {
            throw new NotSupportedException("CPS_AddMedia: not written yet");
        }

        public void CPS_SaveCapsule(CapsuleFileInfo info)
        {
            throw new NotSupportedException("CPS_SaveCapsule: not written yet");
        }

        public void CPS_SaveScreen(ScreenFileInfo info)
        {
            throw new NotSupportedException("CPS_SaveScreen: not written yet");
        }

        public void CPS_UploadCapsuleFile(CapsuleFileInfo info)
        {
            throw new NotSupportedException("CPS_UploadCapsuleFile: not written yet");
        }

        public CapsuleFileInfo CPS_DownloadCapsuleFile(CapsuleFileRequest request)
        {
            throw new NotSupportedException("CPS_DownloadCapsuleFile: not written yet");
        }

        public DatabaseFileInfo TRP_DbImageGet(DatabaseFileRequest request)
        {
            throw new NotSupportedException("TRP_DbImageGet: not written yet");
        }

        public void TRP_DbImageSet(DatabaseFileInfo info)
        {
            throw new NotSupportedException("TRP_DbImageSet: not written yet");
        }

        public GlobalizationDictionaryFileInfo CPS_GetGlobalizationDictionary(GlobalizationDictionaryRequest request)
        {
            throw new NotSupportedException("CPS_GetGlobalizationDictionary: not written yet");
        }
    }

}
