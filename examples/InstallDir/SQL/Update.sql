-- Sample update script of the sample install folder, for the UpdateSQL start command; the sqlcmd
-- stand-in only records its command line.
PRINT 'update';
