/*
 * Tests the MySQL and FTP connections and leaves a readable result in messageMysql and messageFtp.
 * Each test clears its message, records a success text or the exception message, and returns true
 * or false.
 */
using System;
using System.Linq;

namespace DalraVan.Modules.Core.Classes
{
    public  class TestConnectionNetwork
    {
        public static string messageMysql = "";
        public static string messageFtp   ="";
        public static bool testAll()
        {
            // Both tests run before their results are combined, so both messages are filled even
            // when one test fails.
            var resultMysql = TestConnectionNetwork.testMysql();
            var resultFtp   = TestConnectionNetwork.testFtp();
            return resultFtp && resultMysql;
        }
        public static bool testFtp()
        {
            messageFtp = "";
            try
            {
                FileSystemNetwork.connectToFtp();
                // Success requires writing a testftp.txt file, not only connecting.
                FileSystemNetwork.putContents("testftp.txt","test");
                messageFtp = "اتصال FTP برقرار هست";
                return true;
            }
            catch (Exception ex)
            {
                messageFtp =  "خطا در اتصال FTP: " + Environment.NewLine + ex.Message;
                return false;
            }

         
        }
        public static bool testMysql()
        {
            messageMysql = "";
            try
            {
                Database.DB.createDatabase();
                var db = new Database.DB();
                db.db.Select("SHOW TABLES");
                messageMysql = "اتصال Mysql برقرار هست";
                return true;
            }
            catch (Exception ex)
            {
                messageMysql=  "خطا در اتصال Mysql: "+Environment.NewLine+ex.Message;
                return false;

            }

           
        }
    }
}
