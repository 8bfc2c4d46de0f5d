/*
 * Reads all KcaCertificateFile entities in one unit of work and returns each one's content as an
 * in-memory file container carrying the entity's file name. With no such entities the returned
 * list is empty.
 */
using System.Collections.Generic;
using System.IO;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.EventHandling.Common;

namespace Lantevan.WinNcc.NetworkExport
{
    /// <summary>
    /// Создает файлы для обновления архивов сертификатов в общей сети после обновления корневого сертификата 
    /// </summary>    
    [NetworkExport(StringFormat = "", FileName = "", StoredProcedureName = "")]
    public class CertificateExportCreator : ExportCreator
    {               
        /// <summary>
        /// Passes all three values to the base class unchanged.
        /// </summary>
        public CertificateExportCreator(string storedProcedureName, string stringFormat, string comment)
            : base(storedProcedureName, stringFormat, comment)
        {            
        }
        
        public override IEnumerable<FileContainer> CreateExportData(string fileName)
        {
            const DomainModel expectedModel = DomainModel.KcaCertificateFile;
            var exportedFiles = new List<FileContainer>();
            using (var unitOfWork = new UnitOfWork())
            {
                var repository = new EntityRepository(unitOfWork);
                var query = new QueryObject(expectedModel);
                IEnumerable<KcaCertificateFile> filesForExporting = repository.GetEntityObjectsByQuery<KcaCertificateFile>(query);
                foreach (KcaCertificateFile file in filesForExporting)
                {
                    var memStream = new MemoryStream();
                    var streamWriter = new StreamWriter(memStream, ExportEncoding);
                    // The content bytes are written straight to the underlying stream, so the
                    // writer's encoding does not change them. Flush is then called before
                    // rewinding.
                    streamWriter.BaseStream.Write(file.Content, 0, file.Content.Length);
                    streamWriter.Flush();
                    // Rewinding to position 0 lets a reader of the container start from the first
                    // byte.
                    memStream.Position = 0;
                    // The streams are not disposed here and stay open inside the returned
                    // containers.
                    exportedFiles.Add(new FileContainer(file.FileName, memStream));
                }

                unitOfWork.Commit();
            }

            return exportedFiles;
        }
    }
}
