/*
 * Describes one file part sent by WebReqPostFiles.
 */
using System;

namespace AlraNia.model
{
    public class WebFileItem
    {
        public String filePath;
        public String fileName;
        public String fileParamName;
        public String fileContentType;
    }
}
