/*
 * Opens a DLib database after checking its encryption state against a supplied password, and
 * pushes progress figures to the shared progress display. OpenDLibv2 throws when an encrypted
 * database gets no valid password, when isSource is set and no database exists, or when the open
 * returns null. DisplayProgressInfo refills one static ProgressInfo object on every call before
 * handing it to ProgressUtils.
 */
using System;
using DLibConnector;
using DLibCommon;
using DLibCommon.Interfaces;

namespace DLibM {
    public static class DLibMUtils {
        public static void OpenDLibv2(String path, String name, String encPass, out IDBase resDB, Boolean isSource) {
            // resDB stays null until the open below; every failed check throws before DBaseOpen is
            // reached.
            resDB = null;
            Boolean isEnc = false;
            if (DLibAPI.DBaseExists(path, name)) {
                isEnc = DLibAPI.DBaseIsEncrypted(path, name);
                Boolean hasPass = !String.IsNullOrEmpty(encPass);
                if (isEnc) {
                    if (!hasPass) {
                        throw new Exception("Database at \"" + path + "\" with name \"" + name + "\" is encrypted, but no encryption password was passed to the job.");
                    }
                    if (!DLibAPI.DBaseIsPasswordOK(path, name, encPass)) {
                        throw new Exception("Database at \"" + path + "\" with name \"" + name + "\" is encrypted, but the encryption password passed to the job is invalid.");
                    }
                }
                else {
                    // A password supplied for an unencrypted database is dropped, so that database
                    // is opened with an empty password and IsEncrypted false.
                    hasPass = false;
                    encPass = "";
                }
            }
            else {
                if (isSource) {
                    throw new Exception("Cannot import data from database at \"" + path + "\" with name \"" + name + "\" because it is empty.");
                }
                // A database that does not exist yet is opened as encrypted exactly when a
                // non-empty password was given.
                if (!String.IsNullOrEmpty(encPass)) {
                    isEnc = true;
                }
            }

            resDB = DLibAPI.DBaseOpen(new DConnectionInfo() { Name = name, Path = path, IsEncrypted = isEnc, EncryptionPassword = encPass });

            if (resDB == null) {
                throw new Exception("Database at \"" + path + "\" with name \"" + name + "\" could not be opened.");
            }
        }

        /// <summary>
        /// One instance is shared by all calls, and each call overwrites all five fields, so
        /// nothing from an earlier call carries over.
        /// </summary>
        private static MiscUtils.Progress.ProgressInfo progressInfo = new MiscUtils.Progress.ProgressInfo();

        public static void DisplayProgressInfo(int totalTasks, int finishedTasks,
                                               int progressValue, String operation,
                                               String secondaryOperation) {
            progressInfo.TotalTasks = totalTasks;
            progressInfo.FinishedTasks = finishedTasks;
            progressInfo.ProgressValue = progressValue;
            progressInfo.Operation = operation;
            progressInfo.SecondaryOperation = secondaryOperation;

            MiscUtils.Progress.ProgressUtils.ProgressInfo = progressInfo;
            MiscUtils.Progress.ProgressUtils.DisplayProgress();
        }
    }
}
